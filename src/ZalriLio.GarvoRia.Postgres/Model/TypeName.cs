using ZalriLio.GarvoRia.DomainTypes.Model;

namespace ZalriLio.GarvoRia.Postgres.Model;

/// <param name="BaseType">The fully qualified name of the column type, except it's always pg_catalog when namespace is pg_catalog</param>
public record TypeName(ObjectName BaseType, string Modifier)
{
    /// <returns>The type as seen in a create table, including modifiers such as [] at the end</returns>
    public override string ToString()
    {
        // we have to special case pg_catalog names and remove the pg_catalog namespace, as the sql is not valid otherwise.
        return PostgresNameEscaping.Escaped(BaseType, true) + Modifier;
    }
}
