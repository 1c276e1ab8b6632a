/*
 * Wraps another plan generator and, when a feature flag is on, returns its steps in a random
 * order, so that any reliance on the order they happen to arrive in shows up. The seed is logged,
 * and it can be fixed through the flags to repeat the same order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalriLio.GarvoRia.Api;
using ZalriLio.GarvoRia.DbSpecificInterfaces;
using ZalriLio.GarvoRia.DomainTypes.Model.Dependencies;
using ZalriLio.GarvoRia.Reporting;

namespace ZalriLio.GarvoRia.PlanGeneration
{
    /// <summary>
    /// This class is used to find any scenarios where dependencies may not be defined/added correctly, and where we are
    /// relying on a potentially fragile ordering of elements. 
    /// </summary>
    public class RandomShufflePlanGenerator : IPlanGenerator
    {
        private readonly IRgcLogger logger;
        private readonly IRgcFeatureFlags featureFlags;
        private readonly IPlanGenerator underlying;

        public RandomShufflePlanGenerator(IRgcLogger logger, IRgcFeatureFlags featureFlags, IPlanGenerator underlying)
        {
            this.logger = logger;
            this.featureFlags = featureFlags;
            this.underlying = underlying;
        }

        public IEnumerable<PlanStep> Plan(DatabaseDifference differences, DeploymentOptions options,
            IDependencies sourceDependencies, IDependencies targetDependencies, IRgcProgressReporter progress)
        {
            var result = underlying.Plan(differences, options, sourceDependencies, targetDependencies, progress);

            // With the flag off, the underlying sequence is returned unchanged.
            if (!featureFlags.ShuffleBeforeOrdering)
                return result;
            
            // A configured seed takes priority; otherwise a fresh seed is drawn.
            var seed = featureFlags.ShuffleSeed ?? new Random().Next();
            var random = new Random(seed);

            logger.LogSupportInfoForRg($"Plan generation randomly shuffled with seed: {seed}");

            // OrderBy is deferred, so the keys are drawn when the caller enumerates. Because the
            // Random instance is shared, enumerating twice yields two different orders.
            return result.OrderBy(x => random.Next());
        }
    }
}
