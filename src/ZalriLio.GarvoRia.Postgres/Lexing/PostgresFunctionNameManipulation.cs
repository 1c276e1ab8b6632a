/*
 * Converts PostgreSQL function names between a form whose last name part carries the argument list
 * as text and a separate name plus argument types. SplitFunctionName lexes that last part with the
 * Postgres token consumer, and FormatFunctionName builds its output from the split result.
 * AssembleFunctionName goes the other way, folding the argument types back into the last part,
 * with each list joined by ", ".
 */
using System.Collections.Generic;
using System.Linq;
using ZalriLio.GarvoRia.DomainTypes.Model;
using ZalriLio.GarvoRia.Postgres.Model;

using static ZalriLio.GarvoRia.Postgres.Lexing.PostgresLexing;

namespace ZalriLio.GarvoRia.Postgres.Lexing;

public static class PostgresFunctionNameManipulation
{
    /// <summary>
    /// Reduces the reference to a single ObjectName and formats that.
    /// </summary>
    public static string FormatFunctionName(this ObjectReference function) => FormatFunctionName(function.Single());

    // Format result e.g. schema.functionName(arg1, arg2)
    public static string FormatFunctionName(ObjectName function)
    {
        // The argument types are re-rendered from the parsed TypeName values, so the output's
        // spacing comes from TypeName.ToString rather than from the stored text.
        var (functionNameWithoutArgs, arguments) = SplitFunctionName(function);

        var argumentList = string.Join(", ", arguments.Select(x => x.ToString()));
        var name = functionNameWithoutArgs.Escaped(false);

        return $"{name}({argumentList})";
    }

    public static (ObjectName functionName, TypeName[] arguments) SplitFunctionName(ObjectReference function) => SplitFunctionName(function.Single());

    public static (ObjectName functionName, TypeName[] arguments) SplitFunctionName(ObjectName name)
    {
        // Only the last part holds the argument list; the earlier parts, such as a schema, are
        // kept as they are and put back in front of the parsed name.
        var nameWithoutArgs = name.Parts.SkipLast(1);
        var nameWithArguments = name.Parts.Last();

        var tok = new PostgresTokenConsumer(Lex(nameWithArguments));
        var object_name = tok.ConsumeObjectName();
        tok.ConsumeLParen();
        var args = new List<TypeName>();
        // Types are read until a closing parenthesis, with the comma between them optional, so
        // "f()" yields an empty argument array.
        while (tok.CurrentToken().Type != PostgresLexing.TokenType.RParen)
        {
            var type = tok.ConsumeTypeName();
            args.Add(type);
            tok.MaybeConsumeComma();
        }
        tok.ConsumeRParen();

        // For example, parts ["s", "f(int4, text)"] give the name ["s", "f"] and the types int4
        // and text.
        return (new ObjectName(nameWithoutArgs.Concat(object_name.Parts).ToArray()), args.ToArray());
    }

    // Form a new full name e.g. schema.name(arg1, arg2)
    public static ObjectName AssembleFunctionName(ObjectName functionNameWithoutArguments, TypeName[] arguments)
    {
        // Keeps every part but the last and replaces the last with its escaped form plus "(" and
        // the signature, so ("s", "f") with [int4] gives parts ["s", escaped f + "(int4)"].
        return new(functionNameWithoutArguments
            .Parts.SkipLast(1)
            .Concat([
                new ObjectName([functionNameWithoutArguments.Parts.Last()]).Escaped(false)
                + "(" + FormSignature(arguments)+ ")"
            ]).ToArray());
    }

    public static ObjectName AssembleFunctionName(string schema, string name, TypeName[] arguments) => AssembleFunctionName(new ObjectName([schema, name]), arguments);

    private static string FormSignature(TypeName[] args)
    {
      return string.Join(", ", args.Select(x => x.ToString()));
    }
}
