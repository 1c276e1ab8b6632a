/*
 * Defines a warning record with an id and a message, an interface that calculates warnings for a
 * plan step, and a null calculator that always returns an empty array.
 */
using ZalriLio.GarvoRia.Api;
using ZalriLio.GarvoRia.Api.Model.Properties;
using ZalriLio.GarvoRia.DomainTypes.Model;

namespace ZalriLio.GarvoRia.DbSpecificInterfaces;

public record StepWarning(string WarningId, string Message);

public interface IWarningsCalculator
{
    IEnumerable<StepWarning> CalculateWarningsFor(PlanStep planStep);
}

public class NullWarningsCalculator : IWarningsCalculator
{
    public IEnumerable<StepWarning> CalculateWarningsFor(PlanStep planStep)
    {
        return Array.Empty<StepWarning>();
    }
}
