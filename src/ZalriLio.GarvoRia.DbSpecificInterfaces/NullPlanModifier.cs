/*
 * Leaves plan generation unchanged: Modify returns the supplied generator itself.
 */
namespace ZalriLio.GarvoRia.DbSpecificInterfaces;

public class NullPlanModifier : IPlanModifier
{
    public IPlanGenerator Modify(
        IPlanGenerator next
    ) => next;
}
