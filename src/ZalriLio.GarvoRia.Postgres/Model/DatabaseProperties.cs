/*
 * Reads and writes database-wide settings in a property dictionary. Build records the internal
 * version as a decimal string, a flavor name and the current model version, and the read
 * properties parse the first two back.
 */
using System.Collections.Generic;
using ZalriLio.GarvoRia.Api.Model.Properties;
using ZalriLio.GarvoRia.DomainTypes.Model.Properties;
using ZalriLio.GarvoRia.Model;
using ZalriLio.GarvoRia.Error;
using ZalriLio.GarvoRia.Model.Properties;

namespace ZalriLio.GarvoRia.Postgres.Model;

internal class DatabaseProperties
{
    private readonly IPropertyDictionary underlying;

    public DatabaseProperties(IPropertyDictionary underlying)
    {
        this.underlying = underlying;
    }

    /// <summary>
    /// int.Parse throws on a non-numeric value; Build stores the version with ToString, so its
    /// output parses.
    /// </summary>
    public int PostgresInternalVersion => int.Parse(underlying[(PropertyName)"database-version"].AsString());

    /// <summary>
    /// A missing flavor, or any value other than "yugabyte", reads as plain Postgres.
    /// </summary>
    public PostgresFlavor PostgresFlavor =>
        underlying.GetValueOrDefault((PropertyName)"database-flavor")?.AsString() switch {
            "yugabyte" => PostgresFlavor.Yugabyte,
            _ => PostgresFlavor.Postgres
        };

    public static PropertyDictionary Build(
        int postgresInternalVersion,
        PostgresFlavor? flavor = null)
    {
        // A null flavor is stored as "postgres"; an enum value outside the two known ones fails
        // through an assertion.
        var flavorString = flavor switch
        {
            PostgresFlavor.Postgres or null => "postgres",
            PostgresFlavor.Yugabyte => "yugabyte",
            _ => throw RgcAssertions.UnhandledException(SensitiveString.KnownSafe($"Unexpected database flavor: {flavor}"))
        };
        return new PropertyDictionary(new Dictionary<PropertyName, Property>
        {
            { (PropertyName)"database-version", postgresInternalVersion.ToString().AsProperty() },
            { (PropertyName)"database-flavor", flavorString.AsProperty() },
            { (PropertyName)"model-version", PostgresModelMigrator.CurrentModelVersionProperty }
        });
    }
}
