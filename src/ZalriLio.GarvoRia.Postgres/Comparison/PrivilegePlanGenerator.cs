/*
 * Post-processes the plan produced by a wrapped generator, moving privilege changes out of object
 * steps into their own steps. A create step becomes the object created without privileges,
 * followed by one create step per grantee that depends on it. An alter step becomes an alter
 * without privileges, which is dropped if nothing else changed and the object was not renamed. It
 * is followed by grant (create) and revoke (drop) steps for each grantee's privilege entry. Other
 * step kinds pass through untouched.
 */
using System.Diagnostics.CodeAnalysis;
using ZalriLio.GarvoRia.Api;
using ZalriLio.GarvoRia.Comparison;
using ZalriLio.GarvoRia.DbSpecificInterfaces;
using ZalriLio.GarvoRia.DomainTypes.Model.Dependencies;
using ZalriLio.GarvoRia.Model;
using ZalriLio.GarvoRia.Model.Comparison;
using ZalriLio.GarvoRia.Model.Properties;
using ZalriLio.GarvoRia.Postgres.Model.Roles;
using ZalriLio.GarvoRia.Reporting;
using ApiModel = ZalriLio.GarvoRia.Api.Model;
using DBT = ZalriLio.GarvoRia.DomainTypes;
using StepTypes = ZalriLio.GarvoRia.Api;
using PropertyNames = ZalriLio.GarvoRia.Api.Model.Properties.PropertyNames;

namespace ZalriLio.GarvoRia.Postgres.Comparison;

/// <summary>
/// Inserts extra plan steps to handle the creation, alteration, and destruction of database privileges, as per
/// the SQL commands that perform these actions in Postgres:
/// https://www.postgresql.org/docs/current/sql-createtable.html#SQL-CREATETABLE-PARMS-TABLE-CONSTRAINT
/// https://www.postgresql.org/docs/current/sql-altertable.html
/// https://www.postgresql.org/docs/current/sql-grant.html
/// https://www.postgresql.org/docs/current/sql-revoke.html
/// </summary>
internal class PrivilegePlanGenerator : IPlanGenerator
{
    /// <summary>
    /// Wrapped generator whose plan output this class rewrites.
    /// </summary>
    private IPlanGenerator _next;

    public PrivilegePlanGenerator(IPlanGenerator next)
    {
        _next = next;
    }

    /// <summary>
    /// Steps are expanded lazily and in order, so each object step is emitted just before the
    /// privilege steps split from it.
    /// </summary>
    public IEnumerable<StepTypes.PlanStep> Plan(
        DatabaseDifference differences,
        DeploymentOptions options,
        IDependencies sourceDependencies,
        IDependencies targetDependencies,
        IRgcProgressReporter progress) =>
            _next
                .Plan(differences, options, sourceDependencies, targetDependencies, progress)
                .SelectMany(SplitOutPrivilegeSteps);

    private static IEnumerable<StepTypes.PlanStep> SplitOutPrivilegeSteps(StepTypes.PlanStep step) =>
        step switch
        {
            StepTypes.CreateStep createStep => SplitOutPrivilegeStepsFromCreate(createStep),
            StepTypes.AlterStep alterStep => SplitOutPrivilegeStepsFromAlter(alterStep),
            _ => new[] { step },
        };

    /// <summary>
    /// Each privilege step lists the stripped create step as its dependency, so grants run only
    /// after the object exists. For example, a table granted to two roles yields three steps: the
    /// create and then two privilege creates.
    /// </summary>
    private static IEnumerable<StepTypes.PlanStep> SplitOutPrivilegeStepsFromCreate(StepTypes.CreateStep createStep)
    {
        // The visitor removes the Privileges property and builds each privilege object against the
        // already-stripped object.
        var (createObjectWithoutPrivileges, privileges) = PrivilegeSeparatorVisitor.Run(createStep.ToCreate);

        // Record copy keeps the step's other fields and replaces only the object to create.
        var createStepWithoutPrivileges = createStep with
        {
            ToCreate = createObjectWithoutPrivileges
        };

        yield return createStepWithoutPrivileges;

        foreach (var privilege in privileges)
            yield return new StepTypes.CreateStep(privilege, new[] { createStepWithoutPrivileges });
    }

    private static IEnumerable<StepTypes.PlanStep> SplitOutPrivilegeStepsFromAlter(StepTypes.AlterStep alterStep)
    {
        // Null when privileges are the only change and the name is unchanged. In that case no
        // alter step is emitted.
        var alterObjectStepWithoutPrivileges = AlterStepWithoutPrivileges(alterStep);

        if (alterObjectStepWithoutPrivileges != null)
            yield return alterObjectStepWithoutPrivileges;

        // With no privileges difference, only the stripped alter step (if any) is produced.
        if (!alterStep.ObjectDifference.Properties.TryGetValue(PropertyNames.Privileges,
                out var privilegesDifference))
            yield break;

        // Each member is one grantee's privilege entry, compared as a property bag.
        var privilegesDifferences = ((PropertyArrayDifference)privilegesDifference).Members
            .Cast<PropertyBagDifference>();

        foreach (var privilegeDifference in privilegesDifferences)
        {
            // The dependency is set only when an alter step was emitted. Otherwise privilege steps
            // carry null dependencies.
            var dependentOn = alterObjectStepWithoutPrivileges != null
                ? new StepTypes.PlanStep[] { alterObjectStepWithoutPrivileges }
                : null;

            // One entry can produce both steps. For example, source SELECT,INSERT and target
            // SELECT,UPDATE give a grant of INSERT and a revoke of UPDATE.
            if (RequiresGrant(
                    privilegeDifference,
                    alterStep.ObjectDifference,
                    out var privilegeObject))
            {
                yield return new StepTypes.CreateStep(privilegeObject, dependentOn);
            }

            if (RequiresRevoke(
                    privilegeDifference,
                    alterStep.ObjectDifference,
                    out var privilegeObject2))
            {
                yield return new StepTypes.DropStep(privilegeObject2, dependentOn);
            }
        }
    }

    private static StepTypes.AlterStep? AlterStepWithoutPrivileges(StepTypes.AlterStep alterStep)
    {
        // The second element of the split is the object difference with the Privileges property
        // removed.
        var (_, objectDifferenceWithoutPrivileges) =
            alterStep.ObjectDifference.SplitDifferences(PropertyNames.Privileges);

        // A rename has to stay in the plan even when no other property differs, so it prevents the
        // null result.
        var isRenamed =
            DatabaseComparer.CalculateNameDiff(alterStep.ObjectDifference.SourceReference,
                    alterStep.ObjectDifference.TargetReference)
                .DifferenceType !=
            DifferenceType.Equal;

        if (objectDifferenceWithoutPrivileges.DifferenceType == DifferenceType.Equal && !isRenamed)
        {
            return null;
        }

        // Only the property set is replaced. Source and target references on the difference are
        // kept.
        return alterStep with
        {
            ObjectDifference = alterStep.ObjectDifference with
            {
                Properties = objectDifferenceWithoutPrivileges.Properties
            }
        };
    }

    private static bool RequiresGrant(
        PropertyBagDifference privilegeDifference,
        DatabaseObjectPropertyDifference objectDifference,
        [NotNullWhen(true)] out DBT.Model.Objects.DatabaseObject? privilegeObject)
    {
        // Types present only on the source side are the ones the target lacks and must be granted.
        var privilegeTypesFromSource = ((PropertyArrayDifference)privilegeDifference
                .Properties[PropertyNames.PrivilegeTypes]).Members
            .Where(x => x.DifferenceType == DifferenceType.OnlyInSource)
            .Cast<StringPropertyDifference>()
            .Select(x => x.ValueInSource.AsString())
            .ToArray();

        if (privilegeTypesFromSource.Length != 0)
        {
            // The grantee is read from the source side to match the source-only types.
            var grantee = ((StringPropertyDifference)privilegeDifference.Properties[PropertyNames.Grantee]).ValueInSource;
            // The privilege is attached to the object rebuilt from source values.
            var sourceDatabaseObject = objectDifference.ReconstructSourceObject();

            privilegeObject = Privilege.Build(
                grantee.AsString(),
                sourceDatabaseObject,
                privilegeTypesFromSource);
            return true;
        }

        privilegeObject = null;
        return false;
    }

    private static bool RequiresRevoke(
        PropertyBagDifference privilegeDifference,
        DatabaseObjectPropertyDifference objectDifference,
        [NotNullWhen(true)] out DBT.Model.Objects.DatabaseObject? privilegeObject)
    {
        // The grantee is read from the target side, because revokes act on what the target
        // currently holds.
        var granteeProperty = ((StringPropertyDifference)privilegeDifference.Properties[PropertyNames.Grantee]).ValueInTarget;

        if (objectDifference.Properties.TryGetValue(PropertyNames.Owner, out var ownerProperty) && objectDifference.DifferenceType is DifferenceType.OnlyInSource or DifferenceType.Different &&
            Equals(((StringPropertyDifference)ownerProperty).ValueInSource, granteeProperty))
        {
            // Don't try to revoke privileges for the owner, this will make an error. This will also revoke the owners
            // privileges.
            privilegeObject = null;
            return false;
        }
        // Types present only on the target side are the extra ones to revoke.
        var privilegeTypesFromTarget = ((PropertyArrayDifference)privilegeDifference
                .Properties[PropertyNames.PrivilegeTypes]).Members
            .Where(x => x.DifferenceType == DifferenceType.OnlyInTarget)
            .Cast<StringPropertyDifference>()
            .Select(x => x.ValueInTarget.AsString())
            .ToArray();

        if (privilegeTypesFromTarget.Length != 0)
        {
            // use the database value because we want to revoke (i.e. target) what the expected privileges are (i.e. source)
            var targetDatabaseObject = objectDifference.ReconstructTargetObject();


            // Builds a revoke object with the target grantee and only the extra types, attached to
            // the rebuilt target object.
            privilegeObject = Privilege.Build(
                granteeProperty.AsString(),
                targetDatabaseObject,
                privilegeTypesFromTarget);
            return true;
        }

        privilegeObject = null;
        return false;
    }
}
