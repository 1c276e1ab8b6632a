/*
 * Registers the Postgres object scripters with the shared PlanScripter base, which receives them
 * through the Scripters property. Each scripter decides through its Matches method whether it
 * handles a step, by step kind and object type. Most object types get separate create, alter and
 * drop scripters, plus rename, bind or data-transfer scripters where needed. Because the property
 * is expression-bodied, every read builds a new array of fresh instances, so no scripter object is
 * shared between reads.
 */
using ZalriLio.GarvoRia.PlanScripting;
using ZalriLio.GarvoRia.Postgres.PlanScripting.Aggregate;
using ZalriLio.GarvoRia.Postgres.PlanScripting.CompositeType;
using ZalriLio.GarvoRia.Postgres.PlanScripting.Index;
using ZalriLio.GarvoRia.Postgres.PlanScripting.View;

namespace ZalriLio.GarvoRia.Postgres.PlanScripting;

public class PostgresPlanScripter : PlanScripter
{
    /// <summary>
    /// Header and footer scripters are not tied to an object type and match every step of their
    /// kind. A new Postgres object type needs an entry here for each step kind it can appear in, or
    /// those steps have no Postgres scripter to match them.
    /// </summary>
    protected override IObjectScripter[] Scripters =>
        new IObjectScripter[]
        {
            new CreateAggregateScripter(),
            new DropAggregateScripter(),
            new CreateCollationScripter(),
            new DropCollationScripter(),
            new UnbindCollationFromColumnScripter(),
            new BindCollationToColumnScripter(),
            new CreateColumnScripter(),
            new AlterColumnScripter(),
            new RenameColumnScripter(),
            new DropColumnScripter(),
            new CreateCompositeTypeScripter(),
            new DropCompositeTypeScripter(),
            new AlterCompositeTypeScripter(),
            new CreateCompositeTypeFieldScripter(),
            new AlterCompositeTypeFieldScripter(),
            new DropCompositeTypeFieldScripter(),
            new DropConstraintScripter(),
            new CreateDomainScripter(),
            new DropDomainScripter(),
            new AlterDomainScripter(),
            new CreateEnumScripter(),
            new DropEnumScripter(),
            new AlterEnumScripter(),
            new CreateExtensionScripter(),
            new AlterExtensionScripter(),
            new DropExtensionScripter(),
            new CreateForeignKeyScripter(),
            new DropForeignKeyScripter(),
            new CreateFunctionScripter(),
            new AlterFunctionScripter(),
            new DropFunctionScripter(),
            new CreateIndexScripter(),
            new DropIndexScripter(),
            new CreatePrimaryKeyScripter(),
            new CreatePrivilegeScripter(),
            new DropPrivilegeScripter(),
            new CreateProcedureScripter(),
            new AlterProcedureScripter(),
            new DropProcedureScripter(),
            new CreateSchemaScripter(),
            new DropSchemaScripter(),
            new CreateSequenceScripter(),
            new AlterSequenceScripter(),
            new DropSequenceScripter(),
            new CreateTableScripter(),
            new AlterTableScripter(),
            new DropTableScripter(),
            new TransferDataTableScripter(),
            new RenameTableScripter(),
            new CreateTriggerScripter(),
            new DropTriggerScripter(),
            new CreateViewScripter(),
            new AlterViewScripter(),
            new DropViewScripter(),

            new HeaderScripter(),
            new FooterScripter(),
            new SectionMarkerScripter(),
        };
}
