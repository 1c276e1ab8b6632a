/*
 * Pass-through difference filter: it returns the input sequence itself, so no difference is
 * dropped and nothing is enumerated here.
 */
using ZalriLio.GarvoRia.Api;
using System.Collections.Generic;

namespace ZalriLio.GarvoRia.DbSpecificInterfaces;

public class NullAutomaticallyHandledDifferencesFilter : IAutomaticallyHandledDifferencesFilter
{
    public IEnumerable<DatabaseObjectPropertyDifference> FilterAutomaticallyHandledDifferences(IEnumerable<DatabaseObjectPropertyDifference> differences)
    {
        return differences;
    }
}
