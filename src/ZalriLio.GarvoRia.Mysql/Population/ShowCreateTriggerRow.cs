/*
 * Holds the one SHOW CREATE TRIGGER column that trigger population reads.
 */
namespace ZalriLio.GarvoRia.Mysql.Population
{
    internal record ShowCreateTriggerRow(string SQLOriginalStatement);
}
