/*
 * Wraps another plan generator and passes its steps through lazily, turning each alter step whose
 * only change is the object's name into a rename step. Non-alter steps and alter steps without a
 * name change are returned unchanged. An alter step that changes both the name and other own
 * properties is reported through RgcAssertions.FailIf.
 */
using JetBrains.Annotations;
using ZalriLio.GarvoRia.Api;
using ZalriLio.GarvoRia.Api.Model.Properties;
using ZalriLio.GarvoRia.Comparison;
using ZalriLio.GarvoRia.DbSpecificInterfaces;
using ZalriLio.GarvoRia.DomainTypes.Model.Dependencies;
using ZalriLio.GarvoRia.Error;
using ZalriLio.GarvoRia.Reporting;

namespace ZalriLio.GarvoRia.PlanGeneration
{
    public class AddRenamesPlanGenerator(IPlanGenerator underlying) : IPlanGenerator
    {
        public IEnumerable<PlanStep> Plan(DatabaseDifference differences, DeploymentOptions options, IDependencies sourceDependencies, IDependencies targetDependencies, IRgcProgressReporter progress)
        {
            // Select is deferred, so the conversion and its assertion run only as the caller
            // enumerates the plan.
            return underlying.Plan(differences, options, sourceDependencies, targetDependencies, progress).Select(ConvertNameOnlyAlterToRename);
        }

        static PlanStep ConvertNameOnlyAlterToRename(PlanStep originalStep)
        {
            if (originalStep is not AlterStep alter)
            {
                return originalStep;
            }
            return ConvertNameOnlyAlterToRename(alter);
        }

        static PlanStep ConvertNameOnlyAlterToRename(AlterStep originalStep)
        {
            var diff = originalStep.ObjectDifference;

            // Nested object and list differences are skipped, so only the object's own properties
            // count here; with no such properties, All returns true.
            var onlyNameDifference = diff.Properties
                .Where(x => x.Value is not (DatabaseObjectListPropertyDifference or DatabaseObjectPropertyDifference))
                .All(p => p.Value.DifferenceType == DifferenceType.Equal);

            var hasNameDifference = DatabaseComparer.CalculateNameDiff(diff.SourceReference, diff.TargetReference).DifferenceType
                 != DifferenceType.Equal;

            var isRenameCombinedWithAlter = hasNameDifference && !onlyNameDifference;

            // A step that has both a name difference and some other non-equal own property hits
            // this assertion.
            RgcAssertions.FailIf(isRenameCombinedWithAlter, SensitiveString.From($"Combined rename and alter not yet supported for plan step [{originalStep.StepDescription()}]"));

            if (hasNameDifference)
            {
                // The target reference is passed first and the source reference second.
                return new RenameStep(diff.TargetReference, diff.SourceReference);
            }

            return originalStep;
        }
    }
}
