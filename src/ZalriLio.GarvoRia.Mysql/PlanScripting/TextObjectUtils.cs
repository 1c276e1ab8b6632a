/*
 * Strips schema names from stored object text through TextManipulation, using the context's
 * schemas, but only when OmitSchemaNames is set. Otherwise the text is returned unchanged.
 */
using ZalriLio.GarvoRia.DbSpecificInterfaces;
using ZalriLio.GarvoRia.Mysql.Lexing;

namespace ZalriLio.GarvoRia.Mysql.PlanScripting;

public static class TextObjectUtils
{
    internal static string MaybeRemoveSchemasInObjectText(this string text, PlanScriptingContext context)
    {
        return context.Options.OmitSchemaNames ? TextManipulation.RemoveSchemasInObjectText(text, context.Schemas) : text;
    }
}
