/*
 * Rewrites the names of the objects in a database so that each nested object carries its parent's
 * reference in front of its own. A private visitor holds a running current-parent reference. It
 * extends that reference on the way into each object and shortens it on the way out, while the
 * base visitor walks down through the object properties.
 */
using ZalriLio.GarvoRia.Api.Model;

namespace ZalriLio.GarvoRia.Core.Model;

public static class DatabaseObjectParentHelpers
{
    public static Database FixUpObjectReferencesToIncludeParentObjects(Database input)
        => new FullyQualifyObjectReferences().VisitDatabase(input);
    public static DatabaseObject WithParent(this DatabaseObject obj, ObjectReference parent)
        => obj with { FullName = WithMaybeParent(parent, obj.FullName) };

    private static ObjectReference WithMaybeParent(ObjectReference? optionalParent, ObjectReference input)
        => optionalParent == null ? input : optionalParent.SubObject(input);
    private class FullyQualifyObjectReferences : DatabaseVisitor
    {
        private ObjectReference? _currentParentReference;
        
        protected override DatabaseObject VisitDatabaseObject(DatabaseObject databaseObject)
        {
            // The object's own name is pushed onto the running parent before its children are
            // visited. It is then popped with Parent(), and the object is prefixed with what
            // remains. For example, child B inside A is visited with A as its parent and comes
            // back named as A's sub-object B.
            _currentParentReference = WithMaybeParent(_currentParentReference, databaseObject.FullName);
            var newObj = base.VisitDatabaseObject(databaseObject);
            _currentParentReference = _currentParentReference.Parent();
            return newObj.WithParent(_currentParentReference);
        }
    }
}
