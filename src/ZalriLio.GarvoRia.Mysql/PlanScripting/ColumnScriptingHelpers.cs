/*
 * Builds the column definition text shared by the add-column and modify-column scripters: escaped
 * name, data type, nullability, an optional escaped comment and an optional default.
 */
using System;
using ZalriLio.GarvoRia.DomainTypes.Model;
using ZalriLio.GarvoRia.Error;
using ZalriLio.GarvoRia.Mysql.Model;
using ZalriLio.GarvoRia.PlanScripting;
using static ZalriLio.GarvoRia.Mysql.Model.MysqlNameEscaping;
using static ZalriLio.GarvoRia.PlanScripting.OptionalString;

namespace ZalriLio.GarvoRia.Mysql.PlanScripting;

public static class ColumnScriptingHelpers
{
    /// <summary>
    /// The COMMENT clause is left out when the comment is null or empty, and the string literal is
    /// escaped; Optional decides whether the DEFAULT clause appears at all.
    /// </summary>
    public static string ColumnDefinition(ObjectName columnName, TableColumn sourceColumn)
    {
        return
            $"{Escaped(columnName)} " +
            $"{sourceColumn.DataType} {sourceColumn.Null}" +
            (!String.IsNullOrEmpty(sourceColumn.Comment) ? " COMMENT " + ScriptingHelper.EscapeStringLiteral(sourceColumn.Comment) : "") +
            Optional($" DEFAULT {sourceColumn.DefaultValue}");
    }
}
