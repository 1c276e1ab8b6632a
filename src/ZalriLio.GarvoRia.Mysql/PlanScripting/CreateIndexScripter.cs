/*
 * Scripts a CREATE INDEX statement for a create step whose object is a MySQL index. BTREE and HASH
 * types go into a USING clause with an optional uniqueness keyword before INDEX. Any other type
 * value is written directly before INDEX instead. ColumnDetail formats the column list, and a
 * comment is appended only when it is non-empty.
 */
using ZalriLio.GarvoRia.Api;
using ZalriLio.GarvoRia.DbSpecificInterfaces;
using ZalriLio.GarvoRia.Mysql.Model;
using ZalriLio.GarvoRia.PlanScripting;
using System.Collections.Generic;
using System.Linq;

namespace ZalriLio.GarvoRia.Mysql.PlanScripting;

public class CreateIndexScripter : ObjectScripter<CreateStep>
{
    protected override bool Matches(CreateStep step)
    {
        return step.ToCreate.ObjectType == MysqlObjectTypes.OTIndex;
    }

    protected override IEnumerable<string> Sql(CreateStep step, PlanScriptingContext planScriptingContext)
    {
        var index = step.ToCreate.AsIndex();
        var columns = string.Join(", ", index.Columns.Select(ColumnDetail));
        // A null or empty comment adds nothing. Otherwise the comment is appended with its own
        // leading space so it sits right after the closing parenthesis.
        var comment = !string.IsNullOrEmpty(index.Comment) ? " COMMENT " + ScriptingHelper.EscapeStringLiteral(index.Comment) : "";

        // The match is an exact, case-sensitive string comparison. A lower-case "btree" would
        // therefore take the other branch and be written as "CREATE btree INDEX".
        if (new[] { "BTREE", "HASH" }.Contains(index.Type))
        {
            var unique = OptionalString.Optional($"{index.Unique} ");
            yield return $"CREATE {unique}INDEX {index.Name.Escaped()} USING {index.Type} ON {index.TableName.Escaped(planScriptingContext)}({columns}){comment};";
        }
        else
        {
            yield return
                $"CREATE {index.Type} INDEX {index.Name.Escaped()} ON {index.TableName.Escaped(planScriptingContext)}({columns}){comment};";
        }
    }

    string ColumnDetail(MysqlIndex.IndexColumn c)
    {
        // A prefix length is appended in parentheses. For example, a length of 10 turns the
        // expression into the expression followed by " (10)". A null length appends nothing.
        var lengthPart = c.Length != null ? $" ({c.Length})" : "";
        return c.FormattedExpression + lengthPart;
    }
}
