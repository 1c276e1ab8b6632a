/*
 * Wraps the plan generator passed as next inside another generator and returns that one.
 */
namespace ZalriLio.GarvoRia.DbSpecificInterfaces;

public interface IPlanModifier
{
    IPlanGenerator Modify(IPlanGenerator next);
}
