/*
 * Wraps another plan generator and yields a section marker step just before each step it produces,
 * for the steps that get one. The injected marker generator is asked first. If it returns null, a
 * fallback switch builds a marker from the step's kind and object name. Steps that get no marker
 * are yielded without one.
 */
using JetBrains.Annotations;
using ZalriLio.GarvoRia.Api;
using ZalriLio.GarvoRia.DbSpecificInterfaces;
using ZalriLio.GarvoRia.DomainTypes.Model.Dependencies;
using ZalriLio.GarvoRia.Reporting;

namespace ZalriLio.GarvoRia.PlanGeneration
{
    [UsedImplicitly]
    class AddSectionMarkersToPlan(ISectionMarkerGenerator sectionMarkerGenerator, IPlanGenerator underlying) : IPlanGenerator
    {
        public IEnumerable<PlanStep> Plan(DatabaseDifference differences, DeploymentOptions options, IDependencies sourceDependencies, IDependencies targetDependencies, IRgcProgressReporter progress)
        {
            foreach (var actualStep in underlying.Plan(differences, options, sourceDependencies, targetDependencies, progress))
            {
                var sectionMarker = SectionMarkerForStep(actualStep);
                // A null marker means this step gets no separate section.
                if (sectionMarker != null)
                {
                    yield return sectionMarker;
                }
                yield return actualStep;
            }
        }

        SectionMarkerStep SectionMarkerForStep(PlanStep actualStep)
        {
            // The injected generator takes precedence; the switch runs only when it returns null.
            return sectionMarkerGenerator.CreateSectionMarkerForStep(actualStep) ?? actualStep switch
            {
                CreateStep createStep => new SectionMarkerStep("Creating", createStep.ToCreate.FullName),
                AlterStep alterStep => new SectionMarkerStep("Altering", alterStep.ObjectDifference.SourceReference),
                DropStep dropStep => new SectionMarkerStep("Dropping", dropStep.ToDrop.FullName),
                UnbindStep unbindStep => new SectionMarkerStep("Unbinding", unbindStep.ToUnbind.FullName),
                RebindStep rebindStep => new SectionMarkerStep("Rebinding", rebindStep.ToRebind.FullName),
                RenameStep renameStep => new SectionMarkerStep("Renaming", renameStep.OldName),
                HeaderStep => null,
                FooterStep => null,
                SectionMarkerStep => null,
                _ => null
            };
        }
    }
}
