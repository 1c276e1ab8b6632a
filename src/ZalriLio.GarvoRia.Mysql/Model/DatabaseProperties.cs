/*
 * Stores the engine version and flavor as property-dictionary entries under fixed key names, and
 * reads them back. Build produces the dictionary from a DatabaseEngineVersionInfo and also adds
 * the current model version from MysqlModelMigrator. An instance wraps any IPropertyDictionary and
 * reads the version and flavor strings back out of it.
 */
using ZalriLio.GarvoRia.Api.Model.Properties;
using ZalriLio.GarvoRia.DomainTypes.Model.Properties;
using ZalriLio.GarvoRia.Error;
using ZalriLio.GarvoRia.Model;
using ZalriLio.GarvoRia.Model.Properties;

namespace ZalriLio.GarvoRia.Mysql.Model;

public class DatabaseProperties
{
    private readonly IPropertyDictionary _underlyingProperties;
    
    /// <summary>
    /// These readers use the same key strings as Build, so renaming a key in only one place breaks
    /// the lookup.
    /// </summary>
    public string MysqlVersionString => _underlyingProperties[new PropertyName("database-version")].AsString();
    public string MysqlFlavorString => _underlyingProperties[new PropertyName("database-flavor")].AsString();

    public DatabaseProperties(IPropertyDictionary underlying)
    {
        _underlyingProperties = underlying;
    }

    internal static PropertyDictionary Build(DatabaseEngineVersionInfo databaseVersion) => new(new Dictionary<PropertyName, Property>
    {
        { new PropertyName("database-version"), databaseVersion.VersionNumber.ToString().AsProperty() },
        { new PropertyName("database-flavor"), FlavorName(databaseVersion).AsProperty() },
        { new PropertyName("model-version"), MysqlModelMigrator.CurrentModelVersionProperty }
    });

    /// <summary>
    /// Maps each known flavor to its stored name, for example MariaDb to "mariadb". Any other enum
    /// value throws rather than storing an unrecognised name.
    /// </summary>
    private static string FlavorName(DatabaseEngineVersionInfo databaseVersion) => databaseVersion.Flavor switch
    {
        MysqlDatabaseFlavor.MariaDb => "mariadb",
        MysqlDatabaseFlavor.Mysql => "mysql",
        _ => throw RgcAssertions.UnhandledException(SensitiveString.KnownSafe($"Unexpected database flavor: {databaseVersion.Flavor}"))
    };
}
