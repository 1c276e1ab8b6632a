/*
 * Pairs an engine version number with the MySQL flavor it belongs to.
 */
namespace ZalriLio.GarvoRia.Mysql.Model;

internal record DatabaseEngineVersionInfo(Version VersionNumber, MysqlDatabaseFlavor Flavor);
