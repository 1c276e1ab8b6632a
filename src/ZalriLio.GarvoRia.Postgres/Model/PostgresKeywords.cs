/*
 * Holds a case-insensitive lookup of selected Postgres keywords, with flags saying where each may
 * appear unquoted. The static IsReserved looks up an identifier and defers to the keyword's own
 * IsReserved for the requested context. An identifier missing from the table is never reported as
 * reserved. A caller can use the result to decide whether an identifier needs quoting in that
 * position. The table is built once, when the class is first used, and is keyed by the keyword
 * text.
 */
using ZalriLio.GarvoRia.Error;

namespace ZalriLio.GarvoRia.Postgres.Model;

/// <summary>
/// A collection of Postgres SQL keywords that have some special handling.
/// Only used where we have a use for these keywords - it is not a full list of Postgres keywords.
/// </summary>
static class PostgresKeywords
{
    /// <summary>
    /// Each boolean flag is true when the keyword may appear unquoted in its context, and
    /// IsReserved returns the negation. Entries in the table pass their flags in this positional
    /// order. For example, "between" is created with (true, false, true). So IsReserved(ColumnName)
    /// is false and IsReserved(FunctionOrTypeName) is true. IsReserved(SelectColumnAlias) is false,
    /// and IsReserved(Other) is true, as it is for every keyword.
    /// </summary>
    public record Keyword(
        /// <summary>
        /// The keyword, as a case-insensitive word or phrase
        /// </summary>
        string Value,
        bool UnreservedForColumnNames,
        bool UnreservedForFunctionOrTypeNames,
        bool AllowedAsColumnAliasWithoutAS
    )
    {
        /// <summary>
        /// Determines if a keyword is reserved for itself and therefore needs quoting when used in a given context
        /// </summary>
        /// <param name="context">
        /// The keyword context 
        /// </param>
        /// <returns>
        /// True if it is reserved for that context
        /// </returns>
        /// <exception cref="GarvoRiaException">
        /// Thrown if the keyword context is invalid
        /// </exception>
        public bool IsReserved(KeywordContext context = KeywordContext.Other) => context switch
        {
            KeywordContext.Other => true,
            KeywordContext.ColumnName => !UnreservedForColumnNames,
            KeywordContext.FunctionOrTypeName => !UnreservedForFunctionOrTypeNames,
            KeywordContext.SelectColumnAlias => !AllowedAsColumnAliasWithoutAS,
            _ => throw RgcAssertions.UnhandledException($"Invalid keyword context {context}")
        };
    }

    /// <summary>
    /// An identifier must match a whole entry; substrings and phrases inside it are not searched.
    /// The lookup ignores case because of the dictionary's comparer. For example,
    /// IsReserved("Select", KeywordContext.ColumnName) finds "select", whose column flag is false,
    /// and returns true. IsReserved("customer") finds nothing and returns false in every context.
    /// </summary>
    public static bool IsReserved(string identifier, KeywordContext context = KeywordContext.Other) => Keywords.TryGetValue(identifier, out var value) && value.IsReserved(context);

    /// <summary>
    /// ToDictionary throws if two entries share a value under the case-insensitive comparer.
    /// Because this field is a static initializer, a duplicate fails the type's initialization the
    /// first time the class is used. Keep each keyword listed once.
    /// </summary>
    public static readonly Dictionary<string,Keyword> Keywords = new Keyword[]
    {
        new("all", false, false, true),
        new("analyse", false, false, true),
        new("analyze", false, false, true),
        new("and", false, false, true),
        new("any", false, false, true),
        new("array", false, false, false),
        new("as", false, false, false),
        new("asc", false, false, true),
        new("asymmetric", false, false, true),
        new("authorization", false, true, true),
        new("between", true, false, true),
        new("bigint", true, false, true),
        new("binary", false, true, true),
        new("bit", true, false, true),
        new("boolean", true, false, true),
        new("both", false, false, true),
        new("case", false, false, true),
        new("cast", false, false, true),
        new("char", true, false, false),
        new("character", true, false, false),
        new("check", false, false, true),
        new("coalesce", true, false, true),
        new("collate", false, false, true),
        new("collation", false, true, true),
        new("column", false, false, true),
        new("concurrently", false, true, true),
        new("constraint", false, false, true),
        new("create", false, false, false),
        new("cross", false, true, true),
        new("current_catalog", false, false, true),
        new("current_date", false, false, true),
        new("current_role", false, false, true),
        new("current_schema", false, true, true),
        new("current_time", false, false, true),
        new("current_timestamp", false, false, true),
        new("current_user", false, false, true),
        new("dec", true, false, true),
        new("decimal", true, false, true),
        new("default", false, false, true),
        new("deferrable", false, false, true),
        new("desc", false, false, true),
        new("distinct", false, false, true),
        new("do", false, false, true),
        new("else", false, false, true),
        new("end", false, false, true),
        new("except", false, false, false),
        new("exists", true, false, true),
        new("extract", true, false, true),
        new("false", false, false, true),
        new("fetch", false, false, false),
        new("float", true, false, true),
        new("for", false, false, false),
        new("foreign", false, false, true),
        new("freeze", false, true, true),
        new("from", false, false, false),
        new("full", false, true, true),
        new("grant", false, false, false),
        new("greatest", true, false, true),
        new("group", false, false, false),
        new("grouping", true, false, true),
        new("having", false, false, false),
        new("ilike", false, true, true),
        new("in", false, false, true),
        new("initially", false, false, true),
        new("inner", false, true, true),
        new("inout", true, false, true),
        new("int", true, false, true),
        new("integer", true, false, true),
        new("intersect", false, false, false),
        new("interval", true, false, true),
        new("into", false, false, false),
        new("is", false, true, true),
        new("isnull", false, true, false),
        new("join", false, true, true),
        new("lateral", false, false, true),
        new("leading", false, false, true),
        new("least", true, false, true),
        new("left", false, true, true),
        new("like", false, true, true),
        new("limit", false, false, false),
        new("localtime", false, false, true),
        new("localtimestamp", false, false, true),
        new("national", true, false, true),
        new("natural", false, true, true),
        new("nchar", true, false, true),
        new("none", true, false, true),
        new("normalize", true, false, true),
        new("not", false, false, true),
        new("notnull", false, true, false),
        new("null", false, false, true),
        new("nullif", true, false, true),
        new("numeric", true, false, true),
        new("offset", false, false, false),
        new("on", false, false, false),
        new("only", false, false, true),
        new("or", false, false, true),
        new("order", false, false, false),
        new("out", true, false, true),
        new("outer", false, true, true),
        new("overlaps", false, true, false),
        new("overlay", true, false, true),
        new("placing", false, false, true),
        new("position", true, false, true),
        new("precision", true, false, false),
        new("primary", false, false, true),
        new("real", true, false, true),
        new("references", false, false, true),
        new("returning", false, false, false),
        new("right", false, true, true),
        new("row", true, false, true),
        new("select", false, false, true),
        new("session_user", false, false, true),
        new("setof", true, false, true),
        new("similar", false, true, true),
        new("smallint", true, false, true),
        new("some", false, false, true),
        new("substring", true, false, true),
        new("symmetric", false, false, true),
        new("table", false, false, true),
        new("tablesample", false, true, true),
        new("then", false, false, true),
        new("time", true, false, true),
        new("timestamp", true, false, true),
        new("to", false, false, false),
        new("trailing", false, false, true),
        new("treat", true, false, true),
        new("trim", true, false, true),
        new("true", false, false, true),
        new("union", false, false, false),
        new("unique", false, false, true),
        new("user", false, false, true),
        new("using", false, false, true),
        new("values", true, false, true),
        new("varchar", true, false, true),
        new("variadic", false, false, true),
        new("verbose", false, true, true),
        new("when", false, false, true),
        new("where", false, false, false),
        new("window", false, false, false),
        new("with", false, false, false),
        new("xmlattributes", true, false, true),
        new("xmlconcat", true, false, true),
        new("xmlelement", true, false, true),
        new("xmlexists", true, false, true),
        new("xmlforest", true, false, true),
        new("xmlnamespaces", true, false, true),
        new("xmlparse", true, false, true),
        new("xmlpi", true, false, true),
        new("xmlroot", true, false, true),
        new("xmlserialize", true, false, true),
        new("xmltable", true, false, true)
    }.ToDictionary(x => x.Value, x => x, StringComparer.InvariantCultureIgnoreCase);
}
