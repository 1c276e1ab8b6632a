/*
 * Maps pieces of SQL text to token types through two lookup tables: one for single operator and
 * punctuation characters, one for whole reserved words. A static constructor fills both tables
 * once, and afterwards the two TryGetValue overloads only read them. The caller picks the overload
 * by what it holds: a lone character goes to the char table, a complete word to the string table.
 * Word lookups use the default comparer for string keys, which is ordinal and case-sensitive, so a
 * word matches only when it is passed exactly as stored, in upper case.
 */
using System.Collections.Generic;

namespace ZalriLio.GarvoRia.Mysql.Lexing
{
    /// <summary>
    /// Has no instance state; all data lives in the two static dictionaries, which the runtime
    /// builds before the first member access.
    /// </summary>
    internal static class SqlKeywords
    {
        /// <summary>
        /// Single-character table, keyed by the character itself. It holds only one-character
        /// symbols, so a two-character operator such as "&lt;=" or "!=" cannot be found here as a
        /// whole; looking up its first character returns LT or OP_NOT.
        /// </summary>
        internal static readonly Dictionary<char, SqlTokenType> s_Keychars;
        /// <summary>
        /// Reserved-word table, keyed by the exact upper-case spelling. readonly fixes only the
        /// reference, so any code in this assembly that writes to the dictionary changes the result
        /// of every later lookup.
        /// </summary>
        internal static readonly Dictionary<string, SqlTokenType> s_Keywords;

        /// <summary>
        /// The runtime runs this constructor exactly once, before any lookup, so both tables are
        /// complete by the time TryGetValue is first called. If it threw, every later use of the
        /// class would fail with a TypeInitializationException.
        /// </summary>
        static SqlKeywords()
        {
            // Both dictionaries use the default comparer; no case-insensitive comparer is passed,
            // which is why "select" finds nothing while "SELECT" returns SELECT.
            s_Keychars = new Dictionary<char, SqlTokenType>();
            s_Keywords = new Dictionary<string, SqlTokenType>();
            // Entries are written with the indexer rather than Add, so writing a key a second time
            // replaces the earlier value instead of throwing, and the last assignment wins. The
            // char block has 18 entries, from here through the RPAREN line.
            s_Keychars['&'] = SqlTokenType.BIT_AND;
            s_Keychars['~'] = SqlTokenType.BIT_NOT;
            s_Keychars['|'] = SqlTokenType.BIT_OR;
            s_Keychars['^'] = SqlTokenType.BIT_XOR;
            s_Keychars['/'] = SqlTokenType.DIVOP;
            // '=' maps to EQ on its own; a compound form such as ">=" is not a key, so it cannot
            // be resolved in one lookup and has to be assembled from more than one character.
            s_Keychars['='] = SqlTokenType.EQ;
            s_Keychars['>'] = SqlTokenType.GT;
            s_Keychars['<'] = SqlTokenType.LT;
            // '-' maps only to MINUS; this table has no entry for a run of characters such as
            // "--", so a lookup of '-' alone returns MINUS regardless of what follows it.
            s_Keychars['-'] = SqlTokenType.MINUS;
            s_Keychars['%'] = SqlTokenType.MODOP;
            s_Keychars['!'] = SqlTokenType.OP_NOT;
            s_Keychars['+'] = SqlTokenType.PLUS;
            s_Keychars['*'] = SqlTokenType.MUL;
            // '.' maps to DOT with no regard to context, so a lookup here cannot tell a qualifier
            // dot, as in t.col, from the dot inside a number such as 1.5; the caller has to settle
            // that before asking.
            s_Keychars['.'] = SqlTokenType.DOT;
            s_Keychars[','] = SqlTokenType.COMMA;
            // '@' maps to OP_AT on its own; the name that follows it is not part of this table and
            // has to be read separately.
            s_Keychars['@'] = SqlTokenType.OP_AT;
            // Only round brackets are keys; a lookup for '[', '{' or ';' returns false, and the
            // out value is then the enum's default.
            s_Keychars['('] = SqlTokenType.LPAREN;
            s_Keychars[')'] = SqlTokenType.RPAREN;
            // Keys are exact upper-case words and each maps to the enum member of the same name,
            // except COMMENT. These first entries sit before the alphabetical run, but dictionary
            // order has no effect on lookup.
            s_Keywords["BIT"] = SqlTokenType.BIT;
            s_Keywords["DATE"] = SqlTokenType.DATE;
            s_Keywords["TIME"] = SqlTokenType.TIME;
            s_Keywords["TIMESTAMP"] = SqlTokenType.TIMESTAMP;
            s_Keywords["DATETIME"] = SqlTokenType.DATETIME;
            s_Keywords["YEAR"] = SqlTokenType.YEAR;
            s_Keywords["TEXT"] = SqlTokenType.TEXT;
            s_Keywords["ENUM"] = SqlTokenType.ENUM;
            s_Keywords["VIEW"] = SqlTokenType.VIEW;
            s_Keywords["FUNCTION"] = SqlTokenType.FUNCTION;
            s_Keywords["EVENT"] = SqlTokenType.EVENT;
            // From here the words run in alphabetical order. Because keys are compared ordinally
            // and in full, "ADD" matches but "ADDS" or "Add" do not, and a prefix never matches a
            // longer keyword.
            s_Keywords["ACCESSIBLE"] = SqlTokenType.ACCESSIBLE;
            s_Keywords["ADD"] = SqlTokenType.ADD;
            s_Keywords["AFTER"] = SqlTokenType.AFTER;
            s_Keywords["ALL"] = SqlTokenType.ALL;
            s_Keywords["ALTER"] = SqlTokenType.ALTER;
            s_Keywords["ANALYZE"] = SqlTokenType.ANALYZE;
            s_Keywords["AND"] = SqlTokenType.AND;
            s_Keywords["AS"] = SqlTokenType.AS;
            s_Keywords["ASC"] = SqlTokenType.ASC;
            s_Keywords["ASENSITIVE"] = SqlTokenType.ASENSITIVE;
            s_Keywords["BEFORE"] = SqlTokenType.BEFORE;
            s_Keywords["BETWEEN"] = SqlTokenType.BETWEEN;
            s_Keywords["BIGINT"] = SqlTokenType.BIGINT;
            s_Keywords["BINARY"] = SqlTokenType.BINARY;
            s_Keywords["BLOB"] = SqlTokenType.BLOB;
            s_Keywords["BOTH"] = SqlTokenType.BOTH;
            s_Keywords["BY"] = SqlTokenType.BY;
            s_Keywords["CALL"] = SqlTokenType.CALL;
            s_Keywords["CASCADE"] = SqlTokenType.CASCADE;
            s_Keywords["CASE"] = SqlTokenType.CASE;
            s_Keywords["CHANGE"] = SqlTokenType.CHANGE;
            s_Keywords["CHAR"] = SqlTokenType.CHAR;
            s_Keywords["CHARACTER"] = SqlTokenType.CHARACTER;
            s_Keywords["CHARSET"] = SqlTokenType.CHARSET;
            s_Keywords["CHECK"] = SqlTokenType.CHECK;
            s_Keywords["COLLATE"] = SqlTokenType.COLLATE;
            s_Keywords["COLUMN"] = SqlTokenType.COLUMN;
            // The word COMMENT maps to COMMENT_KEYWORD rather than to a member named after it, so
            // a search for a member called COMMENT will not find the token produced for this word.
            s_Keywords["COMMENT"] = SqlTokenType.COMMENT_KEYWORD;
            s_Keywords["CONDITION"] = SqlTokenType.CONDITION;
            s_Keywords["CONSTRAINT"] = SqlTokenType.CONSTRAINT;
            s_Keywords["CONTINUE"] = SqlTokenType.CONTINUE;
            s_Keywords["CONVERT"] = SqlTokenType.CONVERT;
            s_Keywords["CREATE"] = SqlTokenType.CREATE;
            s_Keywords["CROSS"] = SqlTokenType.CROSS;
            // Keys that contain an underscore, such as CURRENT_DATE, are stored as one word, so
            // they match only when the caller has read the underscore and the letters after it as
            // part of the same word.
            s_Keywords["CURRENT_DATE"] = SqlTokenType.CURRENT_DATE;
            s_Keywords["CURRENT_TIME"] = SqlTokenType.CURRENT_TIME;
            s_Keywords["CURRENT_TIMESTAMP"] = SqlTokenType.CURRENT_TIMESTAMP;
            s_Keywords["CURRENT_USER"] = SqlTokenType.CURRENT_USER;
            s_Keywords["CURSOR"] = SqlTokenType.CURSOR;
            s_Keywords["DATA"] = SqlTokenType.DATA;
            s_Keywords["DATABASE"] = SqlTokenType.DATABASE;
            s_Keywords["DATABASES"] = SqlTokenType.DATABASES;
            s_Keywords["DAY_HOUR"] = SqlTokenType.DAY_HOUR;
            s_Keywords["DAY_MICROSECOND"] = SqlTokenType.DAY_MICROSECOND;
            s_Keywords["DAY_MINUTE"] = SqlTokenType.DAY_MINUTE;
            s_Keywords["DAY_SECOND"] = SqlTokenType.DAY_SECOND;
            s_Keywords["DEC"] = SqlTokenType.DEC;
            s_Keywords["DECIMAL"] = SqlTokenType.DECIMAL;
            s_Keywords["DECLARE"] = SqlTokenType.DECLARE;
            s_Keywords["DEFAULT"] = SqlTokenType.DEFAULT;
            s_Keywords["DEFINER"] = SqlTokenType.DEFINER;
            s_Keywords["DELAYED"] = SqlTokenType.DELAYED;
            s_Keywords["DELETE"] = SqlTokenType.DELETE;
            s_Keywords["DESC"] = SqlTokenType.DESC;
            s_Keywords["DESCRIBE"] = SqlTokenType.DESCRIBE;
            s_Keywords["DETERMINISTIC"] = SqlTokenType.DETERMINISTIC;
            s_Keywords["DISTINCT"] = SqlTokenType.DISTINCT;
            s_Keywords["DISTINCTROW"] = SqlTokenType.DISTINCTROW;
            s_Keywords["DIV"] = SqlTokenType.DIV;
            s_Keywords["DOUBLE"] = SqlTokenType.DOUBLE;
            s_Keywords["DROP"] = SqlTokenType.DROP;
            s_Keywords["DUAL"] = SqlTokenType.DUAL;
            s_Keywords["EACH"] = SqlTokenType.EACH;
            s_Keywords["ELSE"] = SqlTokenType.ELSE;
            s_Keywords["ELSEIF"] = SqlTokenType.ELSEIF;
            s_Keywords["ENCLOSED"] = SqlTokenType.ENCLOSED;
            s_Keywords["ESCAPED"] = SqlTokenType.ESCAPED;
            s_Keywords["EXISTS"] = SqlTokenType.EXISTS;
            s_Keywords["EXIT"] = SqlTokenType.EXIT;
            s_Keywords["EXPLAIN"] = SqlTokenType.EXPLAIN;
            s_Keywords["FALSE"] = SqlTokenType.FALSE;
            s_Keywords["FETCH"] = SqlTokenType.FETCH;
            s_Keywords["FLOAT"] = SqlTokenType.FLOAT;
            // FLOAT4 and FLOAT8 each get their own token type instead of sharing FLOAT, so code
            // that checks for FLOAT alone will not see them; the INT1 to INT8 entries below behave
            // the same way against INT.
            s_Keywords["FLOAT4"] = SqlTokenType.FLOAT4;
            s_Keywords["FLOAT8"] = SqlTokenType.FLOAT8;
            s_Keywords["FOLLOWS"] = SqlTokenType.FOLLOWS;
            s_Keywords["FOR"] = SqlTokenType.FOR;
            s_Keywords["FORCE"] = SqlTokenType.FORCE;
            s_Keywords["FOREIGN"] = SqlTokenType.FOREIGN;
            s_Keywords["FROM"] = SqlTokenType.FROM;
            s_Keywords["FULLTEXT"] = SqlTokenType.FULLTEXT;
            s_Keywords["GRANT"] = SqlTokenType.GRANT;
            s_Keywords["GROUP"] = SqlTokenType.GROUP;
            s_Keywords["HAVING"] = SqlTokenType.HAVING;
            s_Keywords["HIGH_PRIORITY"] = SqlTokenType.HIGH_PRIORITY;
            s_Keywords["HOUR_MICROSECOND"] = SqlTokenType.HOUR_MICROSECOND;
            s_Keywords["HOUR_MINUTE"] = SqlTokenType.HOUR_MINUTE;
            s_Keywords["HOUR_SECOND"] = SqlTokenType.HOUR_SECOND;
            s_Keywords["IF"] = SqlTokenType.IF;
            s_Keywords["IGNORE"] = SqlTokenType.IGNORE;
            s_Keywords["IN"] = SqlTokenType.IN;
            s_Keywords["INDEX"] = SqlTokenType.INDEX;
            s_Keywords["INFILE"] = SqlTokenType.INFILE;
            s_Keywords["INNER"] = SqlTokenType.INNER;
            s_Keywords["INOUT"] = SqlTokenType.INOUT;
            s_Keywords["INSENSITIVE"] = SqlTokenType.INSENSITIVE;
            s_Keywords["INSERT"] = SqlTokenType.INSERT;
            // INT and INTEGER are separate keys with separate token types, so a check for one does
            // not cover the other.
            s_Keywords["INT"] = SqlTokenType.INT;
            s_Keywords["INT1"] = SqlTokenType.INT1;
            s_Keywords["INT2"] = SqlTokenType.INT2;
            s_Keywords["INT3"] = SqlTokenType.INT3;
            s_Keywords["INT4"] = SqlTokenType.INT4;
            s_Keywords["INT8"] = SqlTokenType.INT8;
            s_Keywords["INTEGER"] = SqlTokenType.INTEGER;
            s_Keywords["INTERVAL"] = SqlTokenType.INTERVAL;
            s_Keywords["INTO"] = SqlTokenType.INTO;
            s_Keywords["INVOKER"] = SqlTokenType.INVOKER;
            s_Keywords["IS"] = SqlTokenType.IS;
            s_Keywords["ITERATE"] = SqlTokenType.ITERATE;
            s_Keywords["JOIN"] = SqlTokenType.JOIN;
            s_Keywords["KEY"] = SqlTokenType.KEY;
            s_Keywords["KEYS"] = SqlTokenType.KEYS;
            s_Keywords["KILL"] = SqlTokenType.KILL;
            s_Keywords["LEADING"] = SqlTokenType.LEADING;
            s_Keywords["LEAVE"] = SqlTokenType.LEAVE;
            s_Keywords["LEFT"] = SqlTokenType.LEFT;
            s_Keywords["LIKE"] = SqlTokenType.LIKE;
            s_Keywords["LIMIT"] = SqlTokenType.LIMIT;
            s_Keywords["LINEAR"] = SqlTokenType.LINEAR;
            s_Keywords["LINES"] = SqlTokenType.LINES;
            s_Keywords["LOAD"] = SqlTokenType.LOAD;
            s_Keywords["LOCALTIME"] = SqlTokenType.LOCALTIME;
            s_Keywords["LOCALTIMESTAMP"] = SqlTokenType.LOCALTIMESTAMP;
            s_Keywords["LOCK"] = SqlTokenType.LOCK;
            s_Keywords["LONG"] = SqlTokenType.LONG;
            s_Keywords["LONGBLOB"] = SqlTokenType.LONGBLOB;
            s_Keywords["LONGTEXT"] = SqlTokenType.LONGTEXT;
            s_Keywords["LOOP"] = SqlTokenType.LOOP;
            s_Keywords["LOW_PRIORITY"] = SqlTokenType.LOW_PRIORITY;
            // The key is matched character for character, underscores included, so any change in
            // how the caller splits words on underscores changes whether this entry is found.
            s_Keywords["MASTER_SSL_VERIFY_SERVER_CERT"] = SqlTokenType.MASTER_SSL_VERIFY_SERVER_CERT;
            s_Keywords["MATCH"] = SqlTokenType.MATCH;
            s_Keywords["MEDIUMBLOB"] = SqlTokenType.MEDIUMBLOB;
            s_Keywords["MEDIUMINT"] = SqlTokenType.MEDIUMINT;
            s_Keywords["MEDIUMTEXT"] = SqlTokenType.MEDIUMTEXT;
            s_Keywords["MIDDLEINT"] = SqlTokenType.MIDDLEINT;
            s_Keywords["MINUTE_MICROSECOND"] = SqlTokenType.MINUTE_MICROSECOND;
            s_Keywords["MINUTE_SECOND"] = SqlTokenType.MINUTE_SECOND;
            s_Keywords["MOD"] = SqlTokenType.MOD;
            s_Keywords["MODIFIES"] = SqlTokenType.MODIFIES;
            s_Keywords["NATURAL"] = SqlTokenType.NATURAL;
            s_Keywords["NO"] = SqlTokenType.NO;
            s_Keywords["NOT"] = SqlTokenType.NOT;
            s_Keywords["NO_WRITE_TO_BINLOG"] = SqlTokenType.NO_WRITE_TO_BINLOG;
            s_Keywords["NULL"] = SqlTokenType.NULL;
            s_Keywords["NUMERIC"] = SqlTokenType.NUMERIC;
            s_Keywords["ON"] = SqlTokenType.ON;
            s_Keywords["OPTIMIZE"] = SqlTokenType.OPTIMIZE;
            s_Keywords["OPTION"] = SqlTokenType.OPTION;
            s_Keywords["OPTIONALLY"] = SqlTokenType.OPTIONALLY;
            s_Keywords["OR"] = SqlTokenType.OR;
            s_Keywords["ORDER"] = SqlTokenType.ORDER;
            s_Keywords["OUT"] = SqlTokenType.OUT;
            s_Keywords["OUTER"] = SqlTokenType.OUTER;
            s_Keywords["OUTFILE"] = SqlTokenType.OUTFILE;
            s_Keywords["PRECEDES"] = SqlTokenType.PRECEDES;
            s_Keywords["PRECISION"] = SqlTokenType.PRECISION;
            s_Keywords["PRIMARY"] = SqlTokenType.PRIMARY;
            s_Keywords["PROCEDURE"] = SqlTokenType.PROCEDURE;
            s_Keywords["PURGE"] = SqlTokenType.PURGE;
            s_Keywords["RANGE"] = SqlTokenType.RANGE;
            s_Keywords["READ"] = SqlTokenType.READ;
            s_Keywords["READS"] = SqlTokenType.READS;
            s_Keywords["READ_WRITE"] = SqlTokenType.READ_WRITE;
            s_Keywords["REAL"] = SqlTokenType.REAL;
            s_Keywords["REFERENCES"] = SqlTokenType.REFERENCES;
            s_Keywords["REGEXP"] = SqlTokenType.REGEXP;
            s_Keywords["RELEASE"] = SqlTokenType.RELEASE;
            s_Keywords["RENAME"] = SqlTokenType.RENAME;
            s_Keywords["REPEAT"] = SqlTokenType.REPEAT;
            s_Keywords["REPLACE"] = SqlTokenType.REPLACE;
            s_Keywords["REQUIRE"] = SqlTokenType.REQUIRE;
            s_Keywords["RESTRICT"] = SqlTokenType.RESTRICT;
            s_Keywords["RETURN"] = SqlTokenType.RETURN;
            s_Keywords["RETURNS"] = SqlTokenType.RETURNS;
            s_Keywords["REVOKE"] = SqlTokenType.REVOKE;
            s_Keywords["RIGHT"] = SqlTokenType.RIGHT;
            s_Keywords["RLIKE"] = SqlTokenType.RLIKE;
            s_Keywords["ROW"] = SqlTokenType.ROW;
            s_Keywords["SCHEMA"] = SqlTokenType.SCHEMA;
            s_Keywords["SCHEMAS"] = SqlTokenType.SCHEMAS;
            s_Keywords["SECOND_MICROSECOND"] = SqlTokenType.SECOND_MICROSECOND;
            s_Keywords["SECURITY"] = SqlTokenType.SECURITY;
            s_Keywords["SELECT"] = SqlTokenType.SELECT;
            s_Keywords["SENSITIVE"] = SqlTokenType.SENSITIVE;
            s_Keywords["SEPARATOR"] = SqlTokenType.SEPARATOR;
            s_Keywords["SET"] = SqlTokenType.SET;
            s_Keywords["SHOW"] = SqlTokenType.SHOW;
            s_Keywords["SMALLINT"] = SqlTokenType.SMALLINT;
            s_Keywords["SPATIAL"] = SqlTokenType.SPATIAL;
            s_Keywords["SPECIFIC"] = SqlTokenType.SPECIFIC;
            s_Keywords["SQL"] = SqlTokenType.SQL;
            s_Keywords["SQLEXCEPTION"] = SqlTokenType.SQLEXCEPTION;
            s_Keywords["SQLSTATE"] = SqlTokenType.SQLSTATE;
            s_Keywords["SQLWARNING"] = SqlTokenType.SQLWARNING;
            s_Keywords["SQL_BIG_RESULT"] = SqlTokenType.SQL_BIG_RESULT;
            s_Keywords["SQL_CALC_FOUND_ROWS"] = SqlTokenType.SQL_CALC_FOUND_ROWS;
            s_Keywords["SQL_SMALL_RESULT"] = SqlTokenType.SQL_SMALL_RESULT;
            s_Keywords["SSL"] = SqlTokenType.SSL;
            s_Keywords["STARTING"] = SqlTokenType.STARTING;
            s_Keywords["STRAIGHT_JOIN"] = SqlTokenType.STRAIGHT_JOIN;
            s_Keywords["TABLE"] = SqlTokenType.TABLE;
            s_Keywords["TERMINATED"] = SqlTokenType.TERMINATED;
            s_Keywords["THEN"] = SqlTokenType.THEN;
            s_Keywords["TINYBLOB"] = SqlTokenType.TINYBLOB;
            s_Keywords["TINYINT"] = SqlTokenType.TINYINT;
            s_Keywords["TINYTEXT"] = SqlTokenType.TINYTEXT;
            s_Keywords["TO"] = SqlTokenType.TO;
            s_Keywords["TRAILING"] = SqlTokenType.TRAILING;
            s_Keywords["TRIGGER"] = SqlTokenType.TRIGGER;
            s_Keywords["TRUE"] = SqlTokenType.TRUE;
            s_Keywords["UNDO"] = SqlTokenType.UNDO;
            s_Keywords["UNION"] = SqlTokenType.UNION;
            s_Keywords["UNIQUE"] = SqlTokenType.UNIQUE;
            s_Keywords["UNLOCK"] = SqlTokenType.UNLOCK;
            s_Keywords["UNSIGNED"] = SqlTokenType.UNSIGNED;
            s_Keywords["UPDATE"] = SqlTokenType.UPDATE;
            s_Keywords["USAGE"] = SqlTokenType.USAGE;
            s_Keywords["USE"] = SqlTokenType.USE;
            s_Keywords["USING"] = SqlTokenType.USING;
            s_Keywords["UTC_DATE"] = SqlTokenType.UTC_DATE;
            s_Keywords["UTC_TIME"] = SqlTokenType.UTC_TIME;
            s_Keywords["UTC_TIMESTAMP"] = SqlTokenType.UTC_TIMESTAMP;
            s_Keywords["VALUES"] = SqlTokenType.VALUES;
            s_Keywords["VARBINARY"] = SqlTokenType.VARBINARY;
            s_Keywords["VARCHAR"] = SqlTokenType.VARCHAR;
            s_Keywords["VARCHARACTER"] = SqlTokenType.VARCHARACTER;
            s_Keywords["VARYING"] = SqlTokenType.VARYING;
            s_Keywords["WHEN"] = SqlTokenType.WHEN;
            s_Keywords["WHERE"] = SqlTokenType.WHERE;
            s_Keywords["WHILE"] = SqlTokenType.WHILE;
            s_Keywords["WITH"] = SqlTokenType.WITH;
            s_Keywords["WRITE"] = SqlTokenType.WRITE;
            s_Keywords["XOR"] = SqlTokenType.XOR;
            s_Keywords["YEAR_MONTH"] = SqlTokenType.YEAR_MONTH;
            s_Keywords["ZEROFILL"] = SqlTokenType.ZEROFILL;
        }

        /// <summary>
        /// Looks up a complete word in the reserved-word table. It returns true and sets
        /// sqlTokenType when the exact spelling is a key; otherwise it returns false and
        /// sqlTokenType is the enum's default value, so the out value should be used only after a
        /// true result.
        /// </summary>
        public static bool TryGetValue(string word, out SqlTokenType sqlTokenType)
        {
            // Dictionary.TryGetValue throws ArgumentNullException when word is null, while an
            // empty string is simply not found and yields false. Example: "WHERE" returns true
            // with WHERE, and "where" returns false.
            return s_Keywords.TryGetValue(word, out sqlTokenType);
        }

        /// <summary>
        /// Looks up one character in the operator and punctuation table. Because a char holds a
        /// single UTF-16 unit, a multi-character operator must be resolved by the caller, one
        /// lookup per character or by other means.
        /// </summary>
        public static bool TryGetValue(char c, out SqlTokenType sqlTokenType)
        {
            // Example: '(' returns true with LPAREN; a letter, a digit, whitespace or '[' returns
            // false, with sqlTokenType left at the enum's default.
            return s_Keychars.TryGetValue(c, out sqlTokenType);
        }
    }
}
