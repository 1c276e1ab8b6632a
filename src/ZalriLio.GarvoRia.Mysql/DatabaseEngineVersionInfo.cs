/*
 * Pairs an engine's numeric version with its MariaDB or MySQL flavor.
 */
namespace ZalriLio.GarvoRia.Mysql
{
    internal record DatabaseEngineVersionInfo(System.Version VersionNumber, MysqlDatabaseFlavor Flavor);
}
