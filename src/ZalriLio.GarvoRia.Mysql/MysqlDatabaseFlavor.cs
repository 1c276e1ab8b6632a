/*
 * Names the two server flavors an engine version record can carry.
 */
namespace ZalriLio.GarvoRia.Mysql;

internal enum MysqlDatabaseFlavor
{
    MariaDb,
    Mysql
}
