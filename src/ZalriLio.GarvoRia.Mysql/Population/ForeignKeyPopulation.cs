/*
 * Loads foreign keys by running the provider's catalog query. The query yields one row per
 * constrained column, and the code folds those rows into a single foreign key object per
 * constraint. The grouped columns and referenced columns are passed to ForeignKey.Build as
 * parallel arrays.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Dapper;
using ZalriLio.GarvoRia.DomainTypes.Model.Objects;
using ZalriLio.GarvoRia.Model;
using ZalriLio.GarvoRia.DbSpecificInterfaces;
using ZalriLio.GarvoRia.Mysql.Model;
using System;

namespace ZalriLio.GarvoRia.Mysql.Population
{
    public class ForeignKeyPopulation
    {
        public static async Task<DatabaseObjectList> PopulateForeignKey(ICatalogQueryProvider catalogQueryProvider, IDatabaseAdapter connection)
        {
            var foreignKeyQuery = catalogQueryProvider.ForeignKeysQuery();
            var allForeignKeyRows = await connection.QueryAsync<ForeignKeyRow>(foreignKeyQuery);

            return FindForeignKeys(allForeignKeyRows);
        }

        /// <summary>
        /// The referenced schema, the referenced table and the update and delete rules are taken
        /// from the group's first row only, so they are expected to be the same on every row of a
        /// constraint.
        /// </summary>
        static DatabaseObjectList FindForeignKeys(IEnumerable<ForeignKeyRow> allForeignKeyRows)
        {
            // Rows are grouped by schema, constraint name and table. A two-column constraint with
            // rows (a→x) and (b→y) becomes one key with columns [a, b] and referenced columns [x,
            // y]. The pairing relies on both arrays keeping the query's row order.
            return new DatabaseObjectList(
                allForeignKeyRows
                    .GroupBy(x => (x.TableSchema, x.ConstraintName, x.TableName))
                    .Select(g =>
                        ForeignKey.Build(
                            g.Key.ConstraintName,
                            g.Key.TableSchema,
                            g.Key.TableName,
                            g.Select(c => c.ColumnName).ToArray(),
                            g.First().ReferencedTableSchema,
                            g.First().ReferencedTableName,
                            g.Select(c => c.ReferencedColumnName).ToArray(),
                            g.First().UpdateRule,
                            g.First().DeleteRule
                        )
                    )
                    .ToArray()
            );
        }
        /// <summary>
        /// Dapper builds each row by matching the query's column names to these parameters.
        /// </summary>
        private record ForeignKeyRow(
            string ConstraintName,
            string TableSchema, string TableName,
            string ColumnName,
            string ReferencedTableSchema, string ReferencedTableName,
            string ReferencedColumnName,
            string UpdateRule,
            string DeleteRule);
    }
}
