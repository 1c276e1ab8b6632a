/*
 * Defines the steps a plan is built from: header and footer markers, plus create, alter, rename
 * and drop steps on database objects, some of which can list steps they depend on.
 */
using ZalriLio.GarvoRia.DomainTypes.Model;
using ZalriLio.GarvoRia.DomainTypes.Model.Objects;

namespace ZalriLio.GarvoRia.Api;

public abstract record PlanStep(IEnumerable<PlanStep>? DependentOn = null);

public record FooterStep : PlanStep;

public record HeaderStep(string Comment) : PlanStep;

public sealed record CreateStep(DatabaseObject ToCreate, IEnumerable<PlanStep>? DependentOn = null) : PlanStep(DependentOn);

/// <summary>
/// Calls the base without arguments, so an alter step's DependentOn is always null.
/// </summary>
public sealed record AlterStep(DatabaseObjectPropertyDifference ObjectDifference) : PlanStep;
public sealed record RenameStep(ObjectReference OldName, ObjectReference NewName, IEnumerable<PlanStep>? DependentOn = null)
    : PlanStep(DependentOn);

/// <summary>
/// A drop can carry optional table rebuild information and be flagged as part of a rebuild.
/// </summary>
public sealed record DropStep(
    DatabaseObject ToDrop,
    IEnumerable<PlanStep>? DependentOn = null,
    TableRebuildInfo? TableRebuildInfo = null,
    bool IsRebuild = false)
    : PlanStep(DependentOn);
