/*
 * Lists the Snowflake scripters the base plan scripter works with: schema and table create and
 * drop, column create, drop and alter, plus header, section marker and footer output.
 */
using ZalriLio.GarvoRia.PlanScripting;
using ZalriLio.GarvoRia.Snowflake.PlanScripting.Table;

namespace ZalriLio.GarvoRia.Snowflake.PlanScripting;

public class SnowflakePlanScripter : PlanScripter
{
    protected override IObjectScripter[] Scripters { get; } = {
        new CreateSchemaScripter(),
        new DropSchemaScripter(),
        new CreateTableScripter(),
        new DropTableScripter(),
        new CreateColumnScripter(),
        new DropColumnScripter(),
        new AlterColumnScripter(),
        new HeaderScripter(),
                new SectionMarkerScripter(),
                new FooterScripter(),
    };
}
