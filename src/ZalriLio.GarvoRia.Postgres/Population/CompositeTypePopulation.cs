/*
 * Loads composite types from one catalog query and builds a composite type object per row, with
 * one field object per attribute. Each row holds parallel arrays of attribute names, types and
 * collations, which are zipped together by index. Owner and privileges are filled in only when the
 * PostgresPrivileges flag is on. Otherwise both are passed as null. A collation reported as the
 * quoted default is stored as null, so only explicit collations appear on fields.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Dapper;
using ZalriLio.GarvoRia.Api;
using ZalriLio.GarvoRia.DbSpecificInterfaces;
using ZalriLio.GarvoRia.DomainTypes.Model.Objects;
using ZalriLio.GarvoRia.Model;
using ZalriLio.GarvoRia.Postgres.Model;
using ZalriLio.GarvoRia.Postgres.Model.Roles;
using CompositeTypeRecord = ZalriLio.GarvoRia.Postgres.Model.CompositeType;

namespace ZalriLio.GarvoRia.Postgres.Population
{
    internal static class CompositeTypePopulation
    {
        public static async Task<DatabaseObjectList> PopulateCompositeTypes(
            ICatalogQueryProvider catalogQueryProvider,
            IDatabaseAdapter connection,
            IRgcFeatureFlags featureFlags
        )
        {
            // One query returns attributes and privileges together, one row per composite type.
            var attributesAndPrivileges = await connection.QueryAsync<CompositeTypeRow>(
                catalogQueryProvider.CompositeTypeQuery()
            );
            return FindCompositeTypes(attributesAndPrivileges, featureFlags);
        }

        /// <summary>
        /// ToList runs the mapping eagerly, so each row is built exactly once, before the list is
        /// wrapped.
        /// </summary>
        private static DatabaseObjectList FindCompositeTypes(
            IEnumerable<CompositeTypeRow> compositeTypeRows,
            IRgcFeatureFlags featureFlags
        ) =>
            new(
                compositeTypeRows
                    .Select(compositeTypeRow => CompositeTypeRecord.Build(
                        compositeTypeRow.@namespace,
                        compositeTypeRow.name,
                        featureFlags.PostgresPrivileges ? compositeTypeRow.owner : null,
                        Fields(compositeTypeRow.attnames.Zip(compositeTypeRow.atttypes, compositeTypeRow.attcollations)),
                        featureFlags.PostgresPrivileges
                            ? PrivilegeFromCatalog.FromAclFormat(
                                compositeTypeRow.privileges,
                                compositeTypeRow.owner,
                                false
                            )
                            : null
                    ))
                    .ToList()
            );

        private static DatabaseObject[] Fields(IEnumerable<(string attName, string attType, string collation)> attributes) =>
            attributes
                .Select(x => Field(x.attName, x.attType, x.collation == "\"default\"" ? null : x.collation))
                .ToArray();

        private static DatabaseObject Field(string attName, string attType, string collation) =>
            CompositeTypeField.Build(attName, attType, collation);

        private record CompositeTypeRow(
            string @namespace,
            string name,
            string owner,
            string[] attnames,
            string[] atttypes,
            string[] attcollations,
            string[] privileges
        );
    }
}
