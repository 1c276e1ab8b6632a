/*
 * Gives the shared PlanScripter base the MySQL set of object scripters. It covers create, alter,
 * rename and drop for each object kind, plus header, footer and section marker steps.
 */
using ZalriLio.GarvoRia.PlanScripting;

namespace ZalriLio.GarvoRia.Mysql.PlanScripting;

public class MysqlPlanScripter : PlanScripter
{
    /// <summary>
    /// Being expression-bodied, this property builds a new array on every read. Scripters that take
    /// the same step type are told apart by object type in their own Matches. For example,
    /// CreateTableScripter and CreateIndexScripter both take CreateStep, but each accepts only its
    /// own object type.
    /// </summary>
    protected override IObjectScripter[] Scripters
        => new IObjectScripter[]
        {
            new CreateColumnScripter(),
            new AlterColumnScripter(),
            new DropColumnScripter(),
            new CreateDatabaseScripter(),
            new DropDatabaseScripter(),
            new CreateForeignKeyScripter(),
            new DropForeignKeyScripter(),
            new CreateFunctionScripter(),
            new AlterFunctionScripter(),
            new DropFunctionScripter(),
            new CreateIndexScripter(),
            new RenameIndexScripter(),
            new DropIndexScripter(),
            new CreatePrimaryKeyScripter(),
            new DropPrimaryKeyScripter(),
            new CreateProcedureScripter(),
            new DropProcedureScripter(),
            new CreateTableScripter(),
            new AlterTableScripter(),
            new DropTableScripter(),
            new CreateTriggerScripter(),
            new DropTriggerScripter(),
            new CreateViewScripter(),
            new DropViewScripter(),
            new AlterViewScripter(),
            new HeaderScripter(),
            new FooterScripter(),
            new SectionMarkerScripter()
        };
}
