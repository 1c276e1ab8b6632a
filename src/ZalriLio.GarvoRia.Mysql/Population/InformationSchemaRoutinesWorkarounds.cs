using ZalriLio.GarvoRia.Error;
using ZalriLio.GarvoRia.Mysql.Lexing;

namespace ZalriLio.GarvoRia.Mysql.Population;

/// <summary>
/// Code for extracting routine definition bodies directly out of their create statements.
/// For some time, MySQL has had a bug where the body is not correctly stored in the 
/// INFORMATION_SCHEMA.ROUTINES.ROUTINE_DEFINITION column.
/// 
/// This bug is:
/// https://bugs.mysql.com/bug.php?id=102925
/// 
/// Another problem is that we can't trust the content of ROUTINE_DEFINITION if the character set
/// with which the system was set up is not Latin.
/// </summary>
internal static class InformationSchemaRoutinesWorkarounds
{
    /// <summary>
    /// Extracts the routine definition body out of a routine creation statement.
    /// This is for workaround a long-standing bug with MySQL.
    ///
    /// This is expected to take in a 'canonical' statement, i.e. any qualification on schema, table, routine in
    /// DEFINER, etc. will have already been removed.
    /// </summary>
    /// <returns>Text present after the RETURNS (if present) & any routine options.</returns>
    internal static string ExtractRoutineBodyFromCreateStatement(string canonicalCreateStatement)
    {
        var sqlConsumer = new TokenConsumer(new SqlLexer(new LexBuffer(canonicalCreateStatement.GetEnumerator()), SqlLexerOptions.IncludeWhitespaceAndCommentTokens | SqlLexerOptions.SkipUnknownStrings));

        sqlConsumer.EatOne(SqlTokenType.CREATE);
        
        // eat "DEFINER = <char-or-number> '@' <'char-or-number>'
        if (sqlConsumer.TryEatOne(SqlTokenType.DEFINER))
        {
            sqlConsumer.EatOne(SqlTokenType.EQ);
            sqlConsumer.EatOneOf(SqlTokenType.STRING, SqlTokenType.IDENTIFIER);
            sqlConsumer.EatOne(SqlTokenType.OP_AT);
            sqlConsumer.EatOneOf(SqlTokenType.STRING, SqlTokenType.IDENTIFIER);
        }

        sqlConsumer.EatOneOf(SqlTokenType.FUNCTION, SqlTokenType.PROCEDURE);

        // routine name
        sqlConsumer.EatOne(SqlTokenType.IDENTIFIER);

        // param list
        sqlConsumer.EatOne(SqlTokenType.LPAREN);
        // The opening parenthesis is already eaten, so nesting starts at one; parameter types such
        // as DECIMAL(10,2) raise and lower it before the list closes.
        int bracketCount = 1;
        while (bracketCount > 0)
        {
            // This stops at end of input too, so a statement with no closing parenthesis leaves
            // the loop with no token to eat.
            sqlConsumer.EatAnythingExceptOneOf(SqlTokenType.LPAREN, SqlTokenType.RPAREN);

            if (sqlConsumer.TryEatOne(SqlTokenType.LPAREN))
                bracketCount++;
            else if (sqlConsumer.TryEatOne(SqlTokenType.RPAREN))
                bracketCount--;
        }

        // 'RETURNS' and return type are present for functions only, not for procedures
        if (sqlConsumer.TryEatOne(SqlTokenType.RETURNS))
        {
            // The return type is taken to end at the first whitespace, so a type written with
            // inner spaces would leave its rest behind as if it were body.
            sqlConsumer.EatZeroOrMoreWhitespace();
            sqlConsumer.EatAnythingExcept(SqlTokenType.WHITE_SPACE);
        }

        // Optional modifiers to return type. Happily, the tokens do not conflict with anything else.
        while (true)
        {
            // Each clause may appear in any order and more than once; the loop ends at the first
            // token that starts none of them.
            if (sqlConsumer.TryEatOne(SqlTokenType.UNSIGNED))
                continue;
            if (sqlConsumer.TryEatOne(SqlTokenType.ZEROFILL))
                continue;

            if (sqlConsumer.TryEatOne(SqlTokenType.CHARSET))
            {
                sqlConsumer.EatOne(SqlTokenType.IDENTIFIER);
                continue;
            }

            if (sqlConsumer.TryEatOne(SqlTokenType.COLLATE))
            {
                sqlConsumer.EatOne(SqlTokenType.IDENTIFIER);
                continue;
            }

            break;
        }

        // 'ROUTINE_OPTIONS:
        while (true)
        {
            // Everything not matched as an option is taken as the body from here on.
            if (sqlConsumer.TryEatOne(SqlTokenType.DETERMINISTIC))
                continue;

            if (sqlConsumer.TryEatOne(SqlTokenType.READS))
            {
                sqlConsumer.EatOne(SqlTokenType.SQL);
                sqlConsumer.EatOne(SqlTokenType.DATA);
                continue;
            }

            if (sqlConsumer.TryEatOne(SqlTokenType.MODIFIES))
            {
                sqlConsumer.EatOne(SqlTokenType.SQL);
                sqlConsumer.EatOne(SqlTokenType.DATA);
                continue;
            }

            if (sqlConsumer.TryEatOne(SqlTokenType.NO))
            {
                sqlConsumer.EatOne(SqlTokenType.SQL);
                continue;
            }

            if (sqlConsumer.TryEatOne(SqlTokenType.SQL))
            {
                sqlConsumer.EatOne(SqlTokenType.SECURITY);
                sqlConsumer.EatOneOf(SqlTokenType.DEFINER, SqlTokenType.INVOKER);
                continue;
            }

            if (sqlConsumer.TryEatOne(SqlTokenType.COMMENT_KEYWORD))
            {
                sqlConsumer.EatOne(SqlTokenType.STRING);
                continue;
            }

            break;
        }

        // Leading whitespace and block comments are dropped from the body, while trailing text is
        // kept as written.
        sqlConsumer.EatZeroOrMoreWhitespace();

        return sqlConsumer.GetRemainingTokensAsText();
    }

    /// <summary>
    /// Extracts the trigger body out of a trigger creation statement.
    /// This is for workaround a medium-standing bug with MySQL.
    ///
    /// This is expected to take in a 'canonical' statement, i.e. any qualification on schema, table, trigger in
    /// DEFINER, etc. will have already been removed.
    /// </summary>
    /// <returns>Text present after FOR EACH ROW and any FOLLOWS or PRECEDES clause.</returns>
    internal static string ExtractTriggerBodyFromCreateStatement(string canonicalCreateStatement)
    {
        var consumer = new TokenConsumer(new SqlLexer(new LexBuffer(canonicalCreateStatement.GetEnumerator()), SqlLexerOptions.IncludeWhitespaceAndCommentTokens | SqlLexerOptions.SkipUnknownStrings));

        consumer.EatOne(SqlTokenType.CREATE);
        
        // Optional 'DEFINER = X AT Y'
        if (consumer.TryEatOne(SqlTokenType.DEFINER))
        {
            consumer.EatOne(SqlTokenType.EQ);
            consumer.EatOneOf(SqlTokenType.STRING, SqlTokenType.IDENTIFIER);
            consumer.EatOne(SqlTokenType.OP_AT);
            consumer.EatOneOf(SqlTokenType.STRING, SqlTokenType.IDENTIFIER);
        }
        
        consumer.EatOne(SqlTokenType.TRIGGER);
        
        // Optional 'IF NOT EXISTS'
        if (consumer.TryEatOne(SqlTokenType.IF))
        {
            consumer.EatOne(SqlTokenType.NOT);
            consumer.EatOne(SqlTokenType.EXISTS);
        }

        EatDottedIdentifier(consumer);
        
        // BEFORE or AFTER is optional here, and the event is only read when one of them is
        // present.
        if (consumer.TryEatOne(SqlTokenType.BEFORE) ||  consumer.TryEatOne(SqlTokenType.AFTER))
        {
            consumer.EatOneOf(SqlTokenType.INSERT, SqlTokenType.UPDATE, SqlTokenType.DELETE);
        }

        consumer.EatOne(SqlTokenType.ON);
        EatDottedIdentifier(consumer);
        
        consumer.EatOne(SqlTokenType.FOR);
        consumer.EatOne(SqlTokenType.EACH);
        consumer.EatOne(SqlTokenType.ROW);

        // 'FOLLOWS identifier' or 'PRECEDES identifier'
        if (consumer.TryEatOne(SqlTokenType.FOLLOWS) || consumer.TryEatOne(SqlTokenType.PRECEDES))
        {
            consumer.EatOne(SqlTokenType.IDENTIFIER);
        }

        consumer.EatZeroOrMoreWhitespace();
        return consumer.GetRemainingTokensAsText();
    }

    private static void EatDottedIdentifier(TokenConsumer consumer)
    {
        // Takes one name and then any further parts after dots, so both name and schema.name are
        // accepted.
        do {
            consumer.EatOne(SqlTokenType.IDENTIFIER);
        } while (consumer.TryEatOne(SqlTokenType.DOT));   
    }

    private class TokenConsumer
    {
        private readonly SqlLexer _lexer;
        
        public TokenConsumer(SqlLexer lexer)
        {
            _lexer = lexer;
            // Loads the first token so that Current is valid before any Eat call.
            _lexer.MoveNext();
        }

        public void EatOne(SqlTokenType tokenType)
        {
            EatZeroOrMoreWhitespace();
            // A token of any other type stops extraction with an assertion failure rather than
            // returning a partial body.
            RgcAssertions.FailIf(_lexer.Current.Type != tokenType, SensitiveString.KnownSafe(
                $"Expected token type {tokenType}, got {_lexer.Current.Type}"));
            _lexer.MoveNext();
        }
        
        public void EatOneOf(params SqlTokenType[] tokenTypes)
        {
            EatZeroOrMoreWhitespace();
            RgcAssertions.FailIf(!tokenTypes.Contains(_lexer.Current.Type), 
                SensitiveString.KnownSafe($"Expected one of {string.Join(", ", tokenTypes)}, got {_lexer.Current.Type}"));
            _lexer.MoveNext();
        }

        
        public bool TryEatOne(SqlTokenType tokenType)
        {
            // Whitespace is consumed even when the match fails, so a following check starts at the
            // next real token.
            EatZeroOrMoreWhitespace();
            if (_lexer.Current.Type != tokenType)
            {
                return false;
            }
            
            EatOne(tokenType);
            return true;
        }

        public void EatAnythingExcept(SqlTokenType tokenType)
        {
            // Unlike EatOne, this does not skip whitespace first, so a call that starts on
            // whitespace stops at once.
            while (_lexer.Current.Type != tokenType && _lexer.Current.Type != SqlTokenType.EOF)
                _lexer.MoveNext();
        }

        public void EatAnythingExceptOneOf(params SqlTokenType[] tokenTypes)
        {
            while (!tokenTypes.Contains(_lexer.Current.Type) && _lexer.Current.Type != SqlTokenType.EOF)
                _lexer.MoveNext();
        }
        
        public void EatZeroOrMoreWhitespace()
        {
            // Only block comments are skipped, so a single-line comment token ends this skip and
            // is then checked as a token.
            while (_lexer.Current.Type is SqlTokenType.WHITE_SPACE or SqlTokenType.COMMENT_MULTI_LINE)
            {
                _lexer.MoveNext();
            }
        }

        public string GetRemainingTokensAsText()
        {
            var builder = new System.Text.StringBuilder();
            // The current token is appended before moving on, so at end of input the body still
            // holds that last token's text.
            do
            {
                builder.Append(_lexer.Current.Text);
            } while (_lexer.MoveNext());

            return builder.ToString();
        }
    }
}
