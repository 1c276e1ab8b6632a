using ZalriLio.GarvoRia.PlanScripting;
using ZalriLio.GarvoRia.SqLite.PlanScripting.Table;

namespace ZalriLio.GarvoRia.SqLite.PlanScripting;

/// <summary>
/// Each step is handed to these scripters, which pick it up through their Matches test. A changed
/// column has no scripter of its own: the rebuild decider turns it into a drop and an add.
/// </summary>
public class SqLitePlanScripter : PlanScripter
{
    protected override IObjectScripter[] Scripters { get; } =
    {
        new CreateTableScripter(),
        new DropTableScripter(),
        new CreateColumnScripter(),
        new DropColumnScripter(),
        new HeaderScripter(),
        new SectionMarkerScripter(),
        new FooterScripter(),
    };
}
