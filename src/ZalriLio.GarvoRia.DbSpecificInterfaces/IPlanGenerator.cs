/*
 * Turns a database difference into a sequence of plan steps, using the deployment options and the
 * dependencies of both source and target, while reporting progress.
 */
using ZalriLio.GarvoRia.Api;
using ZalriLio.GarvoRia.DomainTypes.Model.Dependencies;
using ZalriLio.GarvoRia.Reporting;

namespace ZalriLio.GarvoRia.DbSpecificInterfaces;

public interface IPlanGenerator
{
    IEnumerable<PlanStep> Plan(DatabaseDifference differences, DeploymentOptions options, IDependencies sourceDependencies, IDependencies targetDependencies, IRgcProgressReporter progress);
}
