/*
 * Walks a list-property difference tree and builds a dictionary from each object difference's
 * SourceReference to that difference, including nested ones.
 */
using ZalriLio.GarvoRia.Api;
using ZalriLio.GarvoRia.DomainTypes.Model;
using ZalriLio.GarvoRia.Model;

namespace ZalriLio.GarvoRia.PlanGeneration;

class BuildDifferencesLookup : DifferenceVisitorInPlace
{
    readonly Dictionary<ObjectReference, DatabaseObjectPropertyDifference> Result = [];

    protected override void VisitDatabaseObjectPropertyDifference(DatabaseObjectPropertyDifference obj)
    {
        if (obj.SourceReference != null)
        {
            // Dictionary.Add throws if two differences share the same SourceReference.
            Result.Add(obj.SourceReference, obj);
        }
        // Calling the base visitor keeps the walk going into this difference's nested children.
        base.VisitDatabaseObjectPropertyDifference(obj);
    }

    public static Dictionary<ObjectReference, DatabaseObjectPropertyDifference> Run(DatabaseObjectListPropertyDifference differences)
    {
        var visitor = new BuildDifferencesLookup();
        visitor.VisitDatabaseObjectListPropertyDifference(differences);
        return visitor.Result;
    }
}
