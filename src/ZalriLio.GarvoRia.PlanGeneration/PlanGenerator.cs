/*
 * Entry point for plan generation that wires the stages into a chain of generators, each wrapping
 * the next. Plan builds a new chain on every call, and the outer call drives the inner ones.
 * UnorderedPlanGenerator sits at the core, followed by rebuild handling, added renames, random
 * shuffling, dependency ordering, the plan modifier and section markers, with header and footer
 * outermost.
 */
using ZalriLio.GarvoRia.Api;
using ZalriLio.GarvoRia.DomainTypes.Model.Dependencies;
using ZalriLio.GarvoRia.Reporting;
using ZalriLio.GarvoRia.DbSpecificInterfaces;

namespace ZalriLio.GarvoRia.PlanGeneration
{
    public sealed class PlanGenerator : IPlanGenerator
    {
        private IRgcLogger _logger;
        private readonly IRebuildDecider _rebuildDecider;
        private readonly ICyclicDependencyResolver _cyclicDependencyResolver;
        private readonly IPlanModifier _planModifier;
        private readonly IRgcFeatureFlags _featureFlags;
        private readonly IEscalationDecider _escalationDecider;
        private readonly ISectionMarkerGenerator _sectionMarkerGenerator;

        public PlanGenerator
        (IRgcLogger logger, IRebuildDecider rebuildDecider, ICyclicDependencyResolver cyclicDependencyResolver, IPlanModifier planModifier, IRgcFeatureFlags featureFlags, IEscalationDecider escalationDecider, ISectionMarkerGenerator sectionMarkerGenerator)
        {
            _logger = logger;
            _rebuildDecider = rebuildDecider;
            _cyclicDependencyResolver = cyclicDependencyResolver;
            _planModifier = planModifier;
            _featureFlags = featureFlags;
            _escalationDecider = escalationDecider;
            _sectionMarkerGenerator = sectionMarkerGenerator;
        }

        public IEnumerable<PlanStep> Plan(DatabaseDifference differences, DeploymentOptions options, IDependencies sourceDependencies, IDependencies targetDependencies, IRgcProgressReporter progress)
        {
            return new HeaderAndFooterPlanGenerator(new AddSectionMarkersToPlan(_sectionMarkerGenerator, _planModifier.Modify(new OrderedPlanGenerator(new RandomShufflePlanGenerator(_logger, _featureFlags, new AddRenamesPlanGenerator(new RebuildPlanGenerator(_logger, _rebuildDecider, new UnorderedPlanGenerator(_escalationDecider), _featureFlags))), _logger, _cyclicDependencyResolver)))).Plan(differences, options, sourceDependencies, targetDependencies, progress);
        }

        /// <summary>
        /// Builds a shorter chain for object diffs that leaves out the rebuild, rename, shuffle,
        /// section-marker and header and footer stages. It uses a NullEscalationDecider instead of
        /// the configured one, and the logger and resolver passed in rather than the stored ones.
        /// </summary>
        public IPlanGenerator ForObjectDiff(IRgcLogger logger, ICyclicDependencyResolver cyclicDependencyResolver)
        {
            return _planModifier.Modify(new OrderedPlanGenerator(new UnorderedPlanGenerator(new NullEscalationDecider()), logger, cyclicDependencyResolver));
        }
    }
}
