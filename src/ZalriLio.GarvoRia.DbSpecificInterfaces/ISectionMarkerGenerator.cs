/*
 * Builds a section marker for a plan step, or returns null when there is none.
 */
using ZalriLio.GarvoRia.Api;

namespace ZalriLio.GarvoRia.DbSpecificInterfaces;

public interface ISectionMarkerGenerator
{
    SectionMarkerStep? CreateSectionMarkerForStep(PlanStep actualStep);
}
