using ZalriLio.GarvoRia.Api;

#nullable enable

namespace ZalriLio.GarvoRia.DbSpecificInterfaces;

/// <summary>
/// A database engine specific class that decides whether difference
/// escalation is necessary, given two differences (objects of various 
/// types that differ between two databases)
/// </summary>
public class NullEscalationDecider : IEscalationDecider
{
    /// <summary>
    /// Always returns false. Neither difference nor the context is read, so no parent and child
    /// pair is ever escalated.
    /// </summary>
    public bool ShouldEscalate(
        DatabaseObjectPropertyDifference parentDifference,
        DatabaseObjectPropertyDifference childDifference,
        EscalationDecisionContext context)
    {
        return false;
    }
}

/// <summary>
/// Context for the decision making on escalation - we currently need no such fields but
/// want to pass into impls and make it easy to add fields here in the future...
/// </summary>
/// <param name="DatabaseLevelProperties">Database-level properties (i.e. access rules for whole db) that differ...</param>
public record EscalationDecisionContext(
    PropertyBagDifference DatabaseLevelProperties
);
