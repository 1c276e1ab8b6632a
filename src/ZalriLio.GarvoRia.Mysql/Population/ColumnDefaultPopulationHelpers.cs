using Dapper;
using ZalriLio.GarvoRia.Mysql.Model;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace ZalriLio.GarvoRia.Mysql.Population;

public static class ColumnDefaultPopulationHelpers
{
    /// <summary>
    /// MariaDB's catalog already gives the default as SQL (literals quoted), so its value is returned
    /// as is, except that the literal text NULL becomes a real null. MySQL's raw value is rebuilt step
    /// by step: quote, then parenthesise, then strip backslashes, and the order matters because each
    /// check sees the output of the one before.
    /// </summary>
    internal static string? UnmangleDefaultValue(string? defaultValue, string dataType, bool generated, DatabaseEngineVersionInfo databaseVersion)
    {
        if (databaseVersion.Flavor == MysqlDatabaseFlavor.MariaDb)
        {
            if (defaultValue is "NULL")
                return null;

            return defaultValue;
        }

        if (defaultValue is null)
            return null;

        // A quoted literal starts with a quote mark, so the parenthesis check below does not wrap
        // it unless it is generated, and generated values are never quoted.
        defaultValue = ShouldEscapeDefaultValue(defaultValue, dataType, generated) ? EscapeStringLiteral(defaultValue) : defaultValue;

        if (ShouldParenthesize(defaultValue, dataType, generated))
        {
            defaultValue = "(" + defaultValue + ")";
        }

        if (ShouldRemoveBackslashEscaping(defaultValue, dataType, generated))
        {
            defaultValue = RemoveBackslashEscaping(defaultValue);
        }

        return defaultValue;
    }

    static bool ShouldParenthesize(string? sourceColumnDefaultValue, string sourceColumnDataType, bool generated)
    {
        var columnTypeSimplified = GetSimplifiedBaseType(sourceColumnDataType);
        if (sourceColumnDefaultValue is null)
            return false;

        // A generated value is wrapped unless it already both starts with ( and ends with ); for
        // example a+1 becomes (a+1).
        var unknownExpressionNeedsParens = generated && (!sourceColumnDefaultValue.StartsWith('(') || !sourceColumnDefaultValue.EndsWith(')'));

        switch (sourceColumnDefaultValue)
        {
            // A backquoted column name is always wrapped, even for number columns and
            // non-generated values.
            case { } sr when sr.StartsWith('`') && sr.EndsWith('`'): // name of a column
                return true;
        }

        switch (columnTypeSimplified)
        {
            case "number":
                return false;
            case "timestamp" when sourceColumnDefaultValue.StartsWith("CURRENT_TIMESTAMP"): // {dt [(p)]} - no need for parentheses as this is special syntax
                return false;
        }

        return unknownExpressionNeedsParens;
    }


    static bool ShouldEscapeDefaultValue(string? sourceColumnDefaultValue, string sourceColumnDataType, bool generated)
    {
        // Generated expressions are never turned into string literals.
        if (generated)
            return false;

        var columnTypeSimplified = GetSimplifiedBaseType(sourceColumnDataType);

        switch (columnTypeSimplified)
        {
            case "text" when sourceColumnDefaultValue is not "CURRENT_TIMESTAMP":
            // TIME, DATE and YEAR, like text, can't have an expression as a default.
            case "date":
            case "time":
            case "year":
                return true;
            case "timestamp" when sourceColumnDefaultValue == "CURRENT_TIMESTAMP":
            case "timestamp" when sourceColumnDefaultValue?.StartsWith('(') == true: // DEFAULT is already parenthesised (8.0.13)
                return false;
        }

        // This only runs for types the switch above does not catch, which leaves timestamp columns
        // with a default like 0 or a quoted value; those are escaped, so 0 becomes '0'.
        return columnTypeSimplified == "text" || columnTypeSimplified is "timestamp" or "date" or "time" or "year" && sourceColumnDefaultValue != "CURRENT_TIMESTAMP";
    }

    static bool ShouldRemoveBackslashEscaping(string? sourceColumnDefaultValue, string sourceColumnDataType, bool generated)
    {
        if (generated)
            return true;

        // The full type string is compared, so a type such as blob(10) does not match.
        return sourceColumnDataType == "blob";
    }


    static string? EscapeStringLiteral(string? input)
    {
        if (input is not null)
        {
            // Single quotes are doubled for SQL, so it's becomes 'it''s'.
            var escapedInput = input.Replace("'", "''");
            return "'" + escapedInput + "'";
        }

        return null;
    }

    [return: NotNullIfNotNull("defaultValue")]
    static string? RemoveBackslashEscaping(string? defaultValue)
    {
        // Double backslashes are collapsed first, then backslash-quote becomes a bare quote; for
        // example a\\b becomes a\b.
        return defaultValue?.Replace(@"\\", @"\").Replace(@"\'", "'");
    }

    private static string GetSimplifiedBaseType(string sourceColumnDataType)
    {
        // Any length or precision is cut off, so varchar(20) becomes varchar and decimal(10,2)
        // becomes decimal.
        var simpleType = sourceColumnDataType.Split('(').First();
        if (new[]
            {
                "int", "tinyint", "mediumint", "bigint", "smallint", "decimal", "float",
                "double", "bit"
            }
            .Contains(simpleType))
        {
            return "number";
        }

        if (new[] { "text", "char", "varchar", "enum", "set" }.Contains(simpleType))
        {
            return "text";
        }

        if (new[] { "timestamp", "datetime" }.Contains(simpleType))
        {
            return "timestamp";
        }

        // Types not grouped above, such as blob or json, are returned as their bare name.
        return simpleType;
    }
}
