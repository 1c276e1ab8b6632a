/*
 * Rewrites every object's reference so it includes the references of the objects that contain it.
 * A visitor walks the object tree and keeps the reference of the object currently being visited,
 * which nested objects then use as their parent prefix.
 */
using ZalriLio.GarvoRia.DomainTypes.Model;
using ZalriLio.GarvoRia.DomainTypes.Model.Objects;

namespace ZalriLio.GarvoRia.Model;

public static class DatabaseObjectParentHelpers
{
    public static Database FixUpObjectReferencesToIncludeParentObjects(this Database input)
    {
        return new FullyQualifyObjectReferences().VisitDatabase(input);
    }

    public static DatabaseObject WithParent(this DatabaseObject obj, ObjectReference parent)
    {
        return obj with{FullName = WithMaybeParent(parent, obj.FullName)};
    }

    private static ObjectReference WithMaybeParent(ObjectReference? optionalParent, ObjectReference input)
    {
        // With no parent the reference is returned unchanged. Otherwise the input is nested under
        // the parent via SubObject.
        return optionalParent == null ? input : optionalParent.SubObject(input);
    }

    private class FullyQualifyObjectReferences: DatabaseVisitor
    {
        private ObjectReference? _currentParentReference;

        protected override DatabaseObject? VisitDatabaseObject(DatabaseObject databaseObject)
        {
            // Before visiting children, this object's qualified reference becomes the current
            // parent, so children are prefixed with it. For example, A becomes the current parent
            // while its child B is visited.
            _currentParentReference = WithMaybeParent(_currentParentReference, databaseObject.FullName);
            var maybeDatabaseObject = base.VisitDatabaseObject(databaseObject);
            // Restores the enclosing object's reference before the null check, so the state stays
            // balanced even when the object is dropped.
            _currentParentReference = _currentParentReference.Parent();
            if (maybeDatabaseObject == null)
                return null;

            // Prefixes the object with the restored outer reference. Continuing the example, B
            // becomes A.SubObject(B).
            return maybeDatabaseObject.WithParent(_currentParentReference);
        }
    }
}
