/*
 * Decides, from a parent difference, a child difference and a context, whether the child should
 * escalate.
 */
using ZalriLio.GarvoRia.Api;

namespace ZalriLio.GarvoRia.DbSpecificInterfaces;

public interface IEscalationDecider
{
    bool ShouldEscalate(DatabaseObjectPropertyDifference parentDifference, DatabaseObjectPropertyDifference childDifference, EscalationDecisionContext context);
}
