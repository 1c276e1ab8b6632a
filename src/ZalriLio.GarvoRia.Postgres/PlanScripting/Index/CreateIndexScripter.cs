/*
 * Scripts a new index as one CREATE INDEX statement. It adds UNIQUE when flagged, puts the index
 * type in the USING clause and writes a comma-separated column list.
 */
using System.Collections.Generic;
using System.Linq;
using ZalriLio.GarvoRia.Api;
using ZalriLio.GarvoRia.DbSpecificInterfaces;
using ZalriLio.GarvoRia.PlanScripting;
using ZalriLio.GarvoRia.Postgres.Model;

namespace ZalriLio.GarvoRia.Postgres.PlanScripting.Index
{
    internal sealed class CreateIndexScripter : ObjectScripter<CreateStep>
    {
        protected override bool Matches(CreateStep step)
        {
            return step.ToCreate.ObjectType == PostgresObjectTypes.OTIndex;
        }

        protected override IEnumerable<string> Sql(CreateStep step, PlanScriptingContext context)
        {
            var index = step.ToCreate.AsIndex();

            var columns = ScriptColumns(index.Columns);

            var unique = index.IsUnique ? "UNIQUE " : "";

            yield return $"CREATE {unique}INDEX {index.Name.Escaped()} ON {index.Table.Escaped()} USING {index.Type} ({columns});";
        }

        private string ScriptColumns(IEnumerable<Model.Index.Column> columns)
        {
            // Each column's definition is written as stored, with a COLLATE suffix when it has a
            // formatted collation. For example, definition lower(x) with collation c becomes
            // lower(x) COLLATE c.
            string ScriptColumn(Model.Index.Column column)
            {
                var columnCollation = column.FormattedCollation == null ? "" :  " COLLATE " + column.FormattedCollation;
                return column.Definition + columnCollation;
            }

            return string.Join(", ", columns.Select(ScriptColumn));
        }
    }
}
