/*
 * Compares a source and a target database model over the given top-level object types, reporting
 * progress, and returns their difference.
 */
using ZalriLio.GarvoRia.Api;
using ZalriLio.GarvoRia.DomainTypes.Model;
using ZalriLio.GarvoRia.Reporting;

namespace ZalriLio.GarvoRia.DbSpecificInterfaces;

public interface IDatabaseComparer
{
    DatabaseDifference Run(Database source, Database target, IReadOnlyCollection<ObjectTypeDescriptor> topLevelObjectTypes, IRgcProgressReporter progress, ComparisonOptions options);
}
