/*
 * A section marker generator that returns null for every step, so no markers are produced.
 */
using ZalriLio.GarvoRia.Api;

namespace ZalriLio.GarvoRia.DbSpecificInterfaces;

public class NullSectionMarkerGenerator : ISectionMarkerGenerator
{
    public SectionMarkerStep? CreateSectionMarkerForStep(PlanStep actualStep)
    {
        return null;
    }
}
