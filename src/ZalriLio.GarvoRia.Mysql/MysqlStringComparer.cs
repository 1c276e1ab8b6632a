using ZalriLio.GarvoRia.DbSpecificInterfaces;

namespace ZalriLio.GarvoRia.Mysql;

/// <summary>
/// The string comparer of the MySQL engine, for the comparer and the index mapper: it compares as
/// the basic comparer does (ordinal, newline style ignored when the options say so).
/// </summary>
public class MysqlStringComparer : BasicStringComparer
{
}
