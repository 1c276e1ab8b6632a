namespace ZalriLio.GarvoRia.Mysql.Population;

/// <summary>
/// One SQL text per catalog object kind, letting flavours or versions supply their own queries.
/// Each query selects the columns of the row record its population file maps it to, in the
/// record's order.
/// </summary>
public interface ICatalogQueryProvider
{
    /// <summary>
    /// False when ROUTINES.ROUTINE_DEFINITION may not hold the body as written, so the body is taken
    /// from SHOW CREATE FUNCTION / PROCEDURE instead.
    /// </summary>
    bool CanTrustRoutineDefinition { get; }

    /// <summary>
    /// False when TRIGGERS.ACTION_STATEMENT may not hold the body as written, so the body is taken
    /// from SHOW CREATE TRIGGER instead.
    /// </summary>
    bool CanTrustTriggerDefinition { get; }

    string DatabasesQuery();
    string TablesQuery();
    string TableColumnsQuery();
    string TablePrimaryKeysQuery();
    string IndexesQuery();
    string ForeignKeysQuery();
    string ViewsQuery();
    string ProceduresQuery();
    string FunctionsQuery();
    string TriggersQuery();
}
