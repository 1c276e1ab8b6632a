using ZalriLio.GarvoRia.Api;
using ZalriLio.GarvoRia.DomainTypes.Model;
using ZalriLio.GarvoRia.DomainTypes.Model.Objects;
using ZalriLio.GarvoRia.Error;
using ZalriLio.GarvoRia.Model;

namespace ZalriLio.GarvoRia.PlanGeneration;

/// <summary>
/// Visitor that collects all nested references from a database object, including the object itself and all its parents, into a list of object references.
/// </summary>
internal class GetAllNestedReferences : DatabaseVisitorInPlace
{
    protected override void VisitDatabaseObject(DatabaseObject obj)
    {
        RgcAssertions.FailIf(obj == null, SensitiveString.KnownSafe("Unexpected null database object in GetAllNestedReferences. Please contact support."));
        
        // The object is added before its children are visited, so a parent's reference always
        // comes before the references of what it contains.
        Result.Add(obj.FullName);
        base.VisitDatabaseObject(obj);
    }

    private readonly List<ObjectReference> Result = new();
    public static List<ObjectReference> Run(DatabaseObject obj)
    {
        var visitor = new GetAllNestedReferences();
        visitor.VisitDatabaseObject(obj);
        return visitor.Result;
    }
}

/// <summary>
/// Visitor that collects both source and target object references from a Difference object, and a list of those references.
/// </summary>
internal class GetSourceOrTargetNestedReferences : DifferenceVisitorInPlace
{
    protected override void VisitDatabaseObjectPropertyDifference(DatabaseObjectPropertyDifference obj)
    {
        // These can be null in the case of missing objects - e.g.
        //  1. The sink permissions of a user whose parent schema doesn't exist in the sink
        //  2. A differences list of collation changes, but collation doesn't exist in the source
        if (obj.SourceReference is not null) Result.Add(obj.SourceReference);
        if (obj.TargetReference is not null) Result.Add(obj.TargetReference);
        base.VisitDatabaseObjectPropertyDifference(obj);
    }

    private readonly List<ObjectReference> Result = new();
    public static List<ObjectReference> Run(DatabaseObjectPropertyDifference difference)
    {
        var visitor = new GetSourceOrTargetNestedReferences();
        visitor.VisitDatabaseObjectPropertyDifference(difference);
        return visitor.Result;
    }
}

/// <summary>
/// Visitor that collects all target object references from within a Difference object, and a list of those references.
/// </summary>
internal class GetAllNestedTargetReferences : DifferenceVisitorInPlace
{
    protected override void VisitDatabaseObjectPropertyDifference(DatabaseObjectPropertyDifference obj)
    {
        // These can be null in the case of missing objects - e.g.
        //  1. The sink permissions of a user whose parent schema doesn't exist in the sink
        //  2. A differences list of collation changes, but collation doesn't exist in the source
        if (obj.TargetReference is null) return;
        base.VisitDatabaseObjectPropertyDifference(obj);
        // Added after the children are visited, so nested references come before their parent's
        // reference, the opposite of GetAllNestedReferences.
        Result.Add(obj.TargetReference);
    }

    private readonly List<ObjectReference> Result = new();
    public static List<ObjectReference> Run(DatabaseObjectPropertyDifference difference)
    {
        var visitor = new GetAllNestedTargetReferences();
        visitor.VisitDatabaseObjectPropertyDifference(difference);
        return visitor.Result;
    }
}
