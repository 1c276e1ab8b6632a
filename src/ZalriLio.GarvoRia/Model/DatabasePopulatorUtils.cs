/*
 * Runs a series of object collectors one after another while reporting progress, then joins their
 * results into a single flat list.
 */
using ZalriLio.GarvoRia.DomainTypes.Model;
using ZalriLio.GarvoRia.Reporting;

namespace ZalriLio.GarvoRia.Model;

public static class DatabasePopulatorUtils
{
    public static async Task<DatabaseObjectList> PopulateObjectsWithProgressTracking(
        (Func<Task<DatabaseObjectList>> Collect, string Description)[] populationFunctions,
        IRgcProgressReporter progressReporter)
    {
        // One progress step per collector; an empty array yields an empty result list.
        var objectTypeCountReporter = progressReporter.CountUpTo(populationFunctions.Length);
        var objectLists = new List<DatabaseObjectList>();
        // Each collector is awaited before the next starts, so collectors run strictly in sequence
        // and their report messages appear in array order.
        foreach (var (collect, description) in populationFunctions)
        {
            objectTypeCountReporter.Report("Populating " + description + "...");
            var objectList = await collect();
            objectLists.Add(objectList);
        }

        // Flattening keeps collector order, then each collector's own object order.
        return new DatabaseObjectList(objectLists.ToArray().SelectMany(list => list).ToList());
    }
}
