/*
 * Reads user-defined types from the catalog and turns each row into a domain or enum object. Rows
 * with any other type code are dropped. The async entry point registers a Dapper type handler,
 * runs the catalog query and hands the rows to the synchronous builder. Owner and privileges are
 * kept only when the Postgres privileges feature flag is on; otherwise both are passed as null.
 */
using Dapper;
using ZalriLio.GarvoRia.Api;
using ZalriLio.GarvoRia.DbSpecificInterfaces;
using ZalriLio.GarvoRia.Model;
using ZalriLio.GarvoRia.Postgres.Model;
using ZalriLio.GarvoRia.Postgres.Model.Roles;
using static ZalriLio.GarvoRia.Model.ObjectNameParser;

namespace ZalriLio.GarvoRia.Postgres.Population;

internal static class UserDefinedTypePopulation
{
    public static async Task<DatabaseObjectList> PopulateUDTs(
        ICatalogQueryProvider catalogQueryProvider,
        IDatabaseAdapter connection,
        IRgcFeatureFlags featureFlags)
    {
        // The handler is registered before the query runs, so it is in place when Dapper maps the
        // rows.
        SqlMapper.AddTypeHandler(new GenericArrayHandler<string>());
        var typeRows = await connection.QueryAsync<TypeRow>(catalogQueryProvider.UserDefinedTypeQuery());
        return PopulateUDTs([.. typeRows], featureFlags);
    }

    private static DatabaseObjectList PopulateUDTs(List<TypeRow> rows, IRgcFeatureFlags featureFlags)
    {
        var objects = new List<DomainTypes.Model.Objects.DatabaseObject>();
        // This is positional deconstruction of TypeRow, so the order of these names must match the
        // record's parameter order.
        foreach (var (name, nspName, typType, baseTypName, enumvalues, typCollName, privileges, owner) in rows)
        {
            var formattedPrivileges =
                featureFlags.PostgresPrivileges
                    ? PrivilegeFromCatalog.FromAclFormat(privileges, owner, false)?.ToArray()
                    : null;

            var selectedOwner = featureFlags.PostgresPrivileges ? owner : null;

            switch (typType)
            {
                case 'd':
                    {
                        // A missing base type name falls back to the literal "<unknown>" instead
                        // of null.
                        var baseType = baseTypName ?? "<unknown>";
                        // A collation reported as the quoted default becomes null, meaning no
                        // explicit collation. For example, "default" yields null, while any other
                        // name is kept as given.
                        var collation = typCollName == "\"default\"" ? null : typCollName;
                        objects.Add(Domain.Build(nspName, name, baseType, collation, formattedPrivileges, selectedOwner));
                        break;
                    }
                case 'e':
                    objects.Add(Model.Enum.Build(nspName, name, enumvalues, formattedPrivileges, selectedOwner));
                    break;
            }
        }

        return new DatabaseObjectList(objects);
    }

    private record TypeRow(string Typname, string Nspname, char Typtype, string? BaseTypname, string[] Enumvalues, string? TypCollName, string[]? Privileges, string? Owner);
}
