using ZalriLio.GarvoRia.DbSpecificInterfaces;
using ZalriLio.GarvoRia.DomainTypes.Model;

namespace ZalriLio.GarvoRia.Mysql.Model;

public static class MysqlNameEscaping
{
    /// <summary>
    /// Each part goes in backticks with inner backticks doubled, so shop.it`s gives `shop`.`it``s`.
    /// With a scripting context that omits schema names, a leading database part that is one of the
    /// context's schemas is left out.
    /// </summary>
    public static string Escaped(ObjectName name, PlanScriptingContext? context = null)
    {
        var parts = context is { Options.OmitSchemaNames: true } && name.Parts.Length > 1 && context.Schemas.Contains(name.Parts[0])
            ? name.Parts.Skip(1)
            : name.Parts;
        return string.Join(".", parts.Select(part => $"`{part.Replace("`", "``")}`"));
    }
}

/// <summary>
/// The same escaping called as name.Escaped(…): a using static of MysqlNameEscaping does not make
/// an extension method callable as Escaped(…), so the two forms live in two classes.
/// </summary>
public static class MysqlNameEscapingExtensions
{
    public static string Escaped(this ObjectName name, PlanScriptingContext? context = null) => MysqlNameEscaping.Escaped(name, context);
}
