/*
 * Quotes Snowflake names by wrapping each part in double quotes, doubling any embedded quote, and
 * joining the parts with dots, so the parts my"s and t become "my""s"."t".
 */
using System.Linq;
using ZalriLio.GarvoRia.DomainTypes;
using ZalriLio.GarvoRia.DomainTypes.Model;

namespace ZalriLio.GarvoRia.Snowflake;

internal static class SnowflakeNameEscaping
{
    private static string Escape(ObjectName name)
    {
        return string.Join(".", name.Parts.Select(EscapeNamePart));
    }

    public static string Escaped(this ObjectName name) => Escape(name);

    private static string EscapeNamePart(string part)
    {
        return "\"" + part.Replace("\"", "\"\"") + "\"";
    }
}
