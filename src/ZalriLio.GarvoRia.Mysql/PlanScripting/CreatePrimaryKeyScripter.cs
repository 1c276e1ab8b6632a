/*
 * Scripts the addition of a primary key as ALTER TABLE ... ADD PRIMARY KEY with the escaped key
 * columns. The static Sql overload is also called by CreateTableScripter to add the key after a
 * new table.
 */
using ZalriLio.GarvoRia.Api;
using ZalriLio.GarvoRia.DbSpecificInterfaces;
using ZalriLio.GarvoRia.Mysql.Model;
using ZalriLio.GarvoRia.PlanScripting;
using System.Collections.Generic;
using System.Linq;

namespace ZalriLio.GarvoRia.Mysql.PlanScripting;

public class CreatePrimaryKeyScripter : ObjectScripter<CreateStep>
{
    protected override bool Matches(CreateStep step)
    {
        return step.ToCreate.ObjectType == MysqlObjectTypes.OTPrimaryKey;
    }

    protected override IEnumerable<string> Sql(CreateStep step, PlanScriptingContext context)
    {
        var primaryKey = step.ToCreate.AsPrimaryKey();
        yield return Sql(primaryKey, context);
    }

    /// <summary>
    /// The table name is escaped with the context, but the column names are not. Columns keep the
    /// order held in the model.
    /// </summary>
    internal static string Sql(PrimaryKey pk, PlanScriptingContext context)
    {
        var columns = string.Join(", ", pk.Columns.Select(x => x.Escaped()));
        return $"ALTER TABLE {pk.TableName.Escaped(context)} ADD PRIMARY KEY ({columns});";
    }
}
