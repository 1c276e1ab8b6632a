/*
 * Builds the owner change statement for sequences and picks the relation keyword from the database
 * flavor.
 */
using ZalriLio.GarvoRia.DbSpecificInterfaces;
using ZalriLio.GarvoRia.DomainTypes.Model;
using ZalriLio.GarvoRia.Model.Comparison;
using ZalriLio.GarvoRia.Model.Properties;
using ZalriLio.GarvoRia.Postgres.Model;
using static ZalriLio.GarvoRia.Postgres.Model.PostgresNameEscaping;

namespace ZalriLio.GarvoRia.Postgres.PlanScripting;

internal static class SequenceScriptingHelper
{
    public static string AlterOwnerScripter(string sequenceFormattedOwner, ObjectName objectName, PlanScriptingContext context)
    {
        var databaseProperties = new DatabaseProperties(context.DatabaseLevelProperties.ReconstructTargetProperty("database level properties").AsPropertyDictionary());
        // On the Yugabyte flavor, the owner is changed with ALTER TABLE, otherwise with ALTER
        // SEQUENCE. The flavor comes from the target side of the database level properties held by
        // the context.
        var relationType = databaseProperties.PostgresFlavor == PostgresFlavor.Yugabyte ? "TABLE" : "SEQUENCE";

        return $"ALTER {relationType} {objectName.Escaped()} OWNER TO {sequenceFormattedOwner};";
    }
}
