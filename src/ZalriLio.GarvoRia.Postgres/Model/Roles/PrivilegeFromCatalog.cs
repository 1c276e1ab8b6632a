/*
 * Turns PostgreSQL ACL item strings into per-grantee privilege lists and stores them as property
 * bags. FromAclFormat parses each item with ParseAclItem, drops the owner's entries, and merges
 * the rest by grantee. RoleProperties writes these lists under "privileges" and the owner under
 * "owner" on a builder. It reads them back through Privilege, which expects the same "grantee" and
 * "privilegeTypes" keys AsPropertyBag writes.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using ZalriLio.GarvoRia.Api.Model.Properties;
using ZalriLio.GarvoRia.DomainTypes.Model.Objects;
using ZalriLio.GarvoRia.Error;
using ZalriLio.GarvoRia.Model;
using ZalriLio.GarvoRia.Model.Properties;
using static ZalriLio.GarvoRia.Model.Properties.PropertyExtensions;

namespace ZalriLio.GarvoRia.Postgres.Model.Roles;

public record PrivilegeFromCatalog(string FormattedGrantee, string[] Types)
{
    public PropertyBag AsPropertyBag() => new(new PropertyDictionary(new Dictionary<PropertyName, Property> {
            { (PropertyName)"grantee", FormattedGrantee.AsProperty() },
            { (PropertyName)"privilegeTypes", Types.AsProperty() },
        }));

    public static IEnumerable<PrivilegeFromCatalog>? FromAclFormat(IEnumerable<string>? aclPrivileges, string owner, bool includePublic = true)
    {
        // The owner is compared with the raw grantee before the empty grantee is renamed to
        // "public". Items for the same grantee merge, so "u=r/o" and "u=rw/o" give u with SELECT
        // and UPDATE once each.
        var result = aclPrivileges
            ?.Select(ParseAclItem)
            .Where(x => x.FormattedGrantee != owner)
            .GroupBy(x => x.FormattedGrantee)
            .Select(x => new PrivilegeFromCatalog(
                x.Key == "" ? "public" : x.Key, 
                x.SelectMany(y => y.Types).Distinct().ToArray()));
        if (!includePublic)
        {
            // This drops the renamed empty grantee and also any grantee that is literally
            // "public".
            result = result?.Where(x => x.FormattedGrantee != "public");
        }
        // Null stands for both a null input and an empty result. The returned sequence is still
        // lazy, so it is parsed again on each enumeration.
        return result?.Any() == true ? result : null;
    }

    internal static PrivilegeFromCatalog ParseAclItem(string aclPrivilege)
    {
        // https://www.postgresql.org/docs/16/ddl-priv.html
        var re = new Regex("(?<grantee>.*)=(?<privilegeCodes>.+?)/.+");
        // The greedy grantee group ends at the last "=" that still leaves codes and a "/" after
        // it. "alice=arw/bob" gives grantee "alice" and codes "arw", and "=r/bob" gives an empty
        // grantee.
        var match = re.Match(aclPrivilege);
        var grantee = match.Groups["grantee"].Value;
        var privilegeCodes =
            from privilegeCode in match.Groups["privilegeCodes"].Value
            where privilegeCode != '*'
            select privilegeCode switch
            {
                'r' => "SELECT",
                'a' => "INSERT",
                'w' => "UPDATE",
                'd' => "DELETE",
                'D' => "TRUNCATE",
                'x' => "REFERENCES",
                't' => "TRIGGER",
                'C' => "CREATE",
                'c' => "CONNECT",
                'T' => "TEMPORARY",
                'X' => "EXECUTE",
                'U' => "USAGE",
                's' => "SET",
                'A' => "ALTER SYSTEM",
                _ => throw RgcAssertions.UnhandledException(
                    SensitiveString.KnownSafe($"Unknown privilege code returned by query: {privilegeCode}")),
            };

        return new PrivilegeFromCatalog(grantee, privilegeCodes.ToArray());
    }
}

public static class RoleProperties
{
    public static string? GetFormattedOwner(this DatabaseObject obj) =>
        obj.Properties.TryGetValue((PropertyName)"owner", out var value) ? value.AsString() : null;

    /// <summary>
    /// A missing "privileges" property gives null rather than an empty array.
    /// </summary>
    public static Privilege[]? GetPrivileges(this DatabaseObject obj) =>
        obj.Properties.TryGetValue((PropertyName)"privileges", out var value)
            ? Privilege.PrivilegesFromProperty(value).ToArray() : null;

    public static DatabaseObjectBuilder WithFormattedOwner(this DatabaseObjectBuilder underlying, string? owner) =>
        underlying.WithPropertyIfNotNull((PropertyName)"owner", owner?.AsProperty());

    public static DatabaseObjectBuilder WithPrivileges(
        this DatabaseObjectBuilder underlying, IEnumerable<PrivilegeFromCatalog>? privileges) =>
        underlying.WithArrayIfNotNull((PropertyName)"privileges", privileges?.Select(x => x.AsPropertyBag()).ToArray());
}
