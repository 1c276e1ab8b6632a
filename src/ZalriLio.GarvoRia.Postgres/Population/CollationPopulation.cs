/*
 * Fetches collation rows with the provider's collation query and turns each row into a collation
 * object, collecting them into a DatabaseObjectList. PopulateCollations does the asynchronous
 * query, and FindCollations does the synchronous mapping. The provider character is translated to
 * a provider name along the way. A row with the default provider marker or an unknown character
 * throws, so one unexpected row fails the whole population.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Dapper;
using ZalriLio.GarvoRia.Api;
using ZalriLio.GarvoRia.DbSpecificInterfaces;
using ZalriLio.GarvoRia.DomainTypes.Model.Objects;
using ZalriLio.GarvoRia.Error;
using ZalriLio.GarvoRia.Model;
using ZalriLio.GarvoRia.Postgres.Model;
using CollationRecord = ZalriLio.GarvoRia.Postgres.Model.Collation;

#nullable enable
namespace ZalriLio.GarvoRia.Postgres.Population
{
    internal static class CollationPopulation
    {
        public static async Task<DatabaseObjectList> PopulateCollations(
            ICatalogQueryProvider catalogQueryProvider,
            IDatabaseAdapter adapter,
            IRgcFeatureFlags featureFlags
        )
        {
            // Rows are typed as CollationRow, so the query's columns must match that record's
            // members.
            var rows = await adapter.QueryAsync<CollationRow>(catalogQueryProvider.CollationQuery());
            return FindCollations(rows, featureFlags);
        }

        private static DatabaseObjectList FindCollations(
            IEnumerable<CollationRow> collationRows,
            IRgcFeatureFlags featureFlags
        )
        {
            var collations = new List<DatabaseObject>();
            // Each row yields one collation, in query order. An empty result gives an empty list.
            foreach (var row in collationRows)
            {
                var collation = CollationRecord.Build(
                    row.nspname,
                    row.collname,
                    ConvertProvider(row.collprovider),
                    row.collcollate,
                    row.collctype,
                    row.colliculocale,
                    row.collisdeterministic
                );

                collations.Add(collation);
            }

            return new DatabaseObjectList(collations);
        }

        /// <summary>
        /// Maps the provider character. '\0' gives null, 'c' gives "libc" and 'i' gives "icu". 'd'
        /// throws because the query is expected to exclude default collations, and any other
        /// character, such as 'x', throws with that character in the message.
        /// </summary>
        private static string? ConvertProvider(char collprovider) =>
            collprovider switch
            {
                '\0' => null,
                'c' => "libc",
                'i' => "icu",
                'd' => throw RgcAssertions.UnhandledException(
                    SensitiveString.KnownSafe("Database default collations should not be returned by population query")
                ),
                _ => throw RgcAssertions.UnhandledException(
                    SensitiveString.KnownSafe($"Unrecognised collation provider char: {collprovider}")
                ),
            };

        /// <summary>
        /// Collate, ctype and ICU locale values may be null, and they are passed to Build
        /// unchanged.
        /// </summary>
        internal record CollationRow(
            string nspname,
            string collname,
            char collprovider,
            bool collisdeterministic,
            string? collcollate,
            string? collctype,
            string? colliculocale
        );
    }
}
