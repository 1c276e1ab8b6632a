/*
 * Loads foreign keys: the provider's foreign key query runs through the adapter, and each row
 * becomes a domain foreign key named by referencing schema, table and key name. It carries both
 * column arrays, and its update and delete actions are translated from single-character codes by
 * ReferentialAction.
 */
using System.Linq;
using System.Threading.Tasks;
using ZalriLio.GarvoRia.Api;
using ZalriLio.GarvoRia.DbSpecificInterfaces;
using ZalriLio.GarvoRia.DomainTypes.Model;
using ZalriLio.GarvoRia.DomainTypes.Model.Objects;
using ZalriLio.GarvoRia.Model;
using ZalriLio.GarvoRia.Postgres.Model;
using static ZalriLio.GarvoRia.Error.RgcAssertions;
using static ZalriLio.GarvoRia.Error.SensitiveString;

namespace ZalriLio.GarvoRia.Postgres.Population;

internal static class ForeignKeyPopulation
{
    internal static async Task<DatabaseObjectList> PopulateForeignKeys(ICatalogQueryProvider catalogQueryProvider,
        IDatabaseAdapter connection,
        IRgcFeatureFlags featureFlags)
    {
        var foreignKeys = (await connection.QueryAsync<ForeignKey>(catalogQueryProvider.ForeignKeyQuery())).ToArray()
            .Select<ForeignKey, DatabaseObject>(foreignKey =>
                Model.ForeignKey.Build(
                    new ObjectName([
                        foreignKey.referencing_table_schema, foreignKey.referencing_table_name,
                        foreignKey.fk_name
                    ]),
                    foreignKey.referencing_columns,
                    foreignKey.referenced_table_schema,
                    foreignKey.referenced_table_name,
                    foreignKey.referenced_columns,
                    ReferentialAction(foreignKey.on_update),
                    ReferentialAction(foreignKey.on_delete)
                )).ToList();

        return new DatabaseObjectList(foreignKeys);
    }

    /// <summary>
    /// Turns a catalog action code into its SQL keyword, so 'c' gives "CASCADE". 'a', the
    /// PostgreSQL code for no action, yields null instead of a keyword. Any other character throws,
    /// with the code wrapped as a SensitiveString.
    /// </summary>
    private static string? ReferentialAction(char referentialActionCode)
    {
        return referentialActionCode switch
        {
            'a' => null,
            'r' => "RESTRICT",
            'c' => "CASCADE",
            'n' => "SET NULL",
            'd' => "SET DEFAULT",
            _ => throw UnhandledException(
                From($"Unknown fk referential action code: {referentialActionCode}"))
        };
    }

    /// <summary>
    /// Row shape for one foreign key; on_update and on_delete hold the single-character action
    /// codes.
    /// </summary>
    internal sealed record ForeignKey(string fk_name, string referencing_table_name,
        string referencing_table_schema, string referenced_table_name, string referenced_table_schema,
        string[] referencing_columns, string[] referenced_columns, char on_update, char on_delete);
}
