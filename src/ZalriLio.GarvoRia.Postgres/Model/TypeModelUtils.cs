using System.Linq;
using ZalriLio.GarvoRia.DomainTypes.Model;
using ZalriLio.GarvoRia.Error;

namespace ZalriLio.GarvoRia.Postgres.Model;

internal static class TypeModelUtils
{
    internal static string StringifyType(string @namespace, string name)
    {
        return StringifyType(new ObjectName(@namespace, name));
    }

    internal static string StringifyType(ObjectName name)
    {
        // special case pg catalog types to be unqualified, instead of fully qualified as pg_catalog.<escaped type name>
        if (name.Parts.First() == "pg_catalog")
        {
            return PostgresNameEscaping.Escaped(new ObjectName(name.Parts.Skip(1).ToArray()), false);
        }

        return PostgresNameEscaping.Escaped(name, false);
    }

    /// <summary>
    /// This reverses StringifyType. For example "int4" gives ("int4", "pg_catalog") and "auth.type"
    /// gives ("type", "auth").
    /// </summary>
    internal static (string FormattedName, string Namespace) SplitFormattedTypeName(ObjectName input)
    {
        // unqualified name i.e int4
        // this is always pg_catalog
        if (input.Parts.Length == 1)
        {
            return (input.Parts[0], "pg_catalog");
        }
        // two part name, for example auth.type
        if (input.Parts.Length == 2)
        {
            return (input.Parts[1], input.Parts[0]);
        }
        // Zero parts, or three or more, are not a valid type name and always throw.
        throw RgcAssertions.UnhandledException(SensitiveString.KnownSafe("type name had unexpected parts length"));
    }
}
