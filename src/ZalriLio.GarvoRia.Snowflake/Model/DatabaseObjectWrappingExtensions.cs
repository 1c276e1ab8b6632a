/*
 * Wraps a generic database object in the typed Table view so its name and columns can be read
 * directly.
 */
using ZalriLio.GarvoRia.DomainTypes.Model.Objects;

namespace ZalriLio.GarvoRia.Snowflake.Model;

public static class DatabaseObjectWrappingExtensions
{
    public static Table AsTable(this DatabaseObject obj)
    {
        return new Table(obj);
    }
}
