/*
 * Decides, for each changed MySQL object, whether the deployment can alter it in place or must
 * drop and recreate it. RequiresRebuild dispatches on the object type. Primary keys, foreign keys
 * and triggers always need a rebuild. Procedures and functions can be altered when the comment is
 * their only differing property. Indexes can be altered only when no compared property differs and
 * the target server is 5.7 or later. Every other type can be altered, and the featureFlags
 * argument is not consulted.
 */
using System;
using System.Linq;
using ZalriLio.GarvoRia.Api;
using ZalriLio.GarvoRia.Api.Model.Properties;
using ZalriLio.GarvoRia.DbSpecificInterfaces;
using ZalriLio.GarvoRia.Model.Comparison;
using ZalriLio.GarvoRia.Model.Properties;
using ZalriLio.GarvoRia.Mysql.Model;

namespace ZalriLio.GarvoRia.Mysql
{
    public class MysqlRebuildDecider : BaseRebuildDecider
    {
        public override RebuildDecision RequiresRebuild(DatabaseObjectPropertyDifference difference, RebuildDecisionContext context, IRgcFeatureFlags featureFlags)
        {
            if (difference.ObjectType == MysqlObjectTypes.OTIndex)
            {
                //We can alter an index instead of rebuilding it only if the only change is renaming AND the target database is 5.7 or later.
                return RebuildIndexUnlessOnlyNameHasChangedAndRenamePossible(difference, context);
            }

            if (difference.ObjectType == MysqlObjectTypes.OTPrimaryKey)
            {
                return RebuildDecision.NeedsRebuild();
            }

            if (difference.ObjectType == MysqlObjectTypes.OTForeignKey)
            {
                return RebuildDecision.NeedsRebuild();
            }

            if (difference.ObjectType == MysqlObjectTypes.OTProcedure)
            {
                //We can alter procedures and functions if comment changes
                return RebuildUnlessOnlyCommentHasChanged(difference);
            }

            if (difference.ObjectType == MysqlObjectTypes.OTFunction)
            {
                //We can alter procedures and functions if comment changes
                return RebuildUnlessOnlyCommentHasChanged(difference);
            }

            if (difference.ObjectType == MysqlObjectTypes.OTTrigger)
            {
                return RebuildDecision.NeedsRebuild(); // Triggers can only be created, deleted or recreated.
            }

            return RebuildDecision.CanAlter();
        }

        private RebuildDecision RebuildIndexUnlessOnlyNameHasChangedAndRenamePossible(DatabaseObjectPropertyDifference difference, RebuildDecisionContext context)
        {
            // Passes only when every compared property is Equal; a single differing property of
            // any kind forces a rebuild before the server version is even read.
            if (difference.Properties.All(x => x.Value.DifferenceType == DifferenceType.Equal))
            {
                return AlterOnMysql57AndLater(context);
            }

            return RebuildDecision.NeedsRebuild();
        }

        private static RebuildDecision AlterOnMysql57AndLater(RebuildDecisionContext context)
        {
            // The target server's version comes from the database-level properties rebuilt for the
            // target side, under the key database-properties.
            var targetDatabaseProperties = new DatabaseProperties(context.DatabaseLevelProperties.ReconstructTargetProperty("database-properties").AsPropertyDictionary());

            // Compares parsed versions rather than strings, so "5.6.51" gives a rebuild and
            // "8.0.30" an alter; a version string with non-numeric parts makes Version.Parse
            // throw.
            if (Version.Parse(targetDatabaseProperties.MysqlVersionString) >= new Version(5, 7))
            {
                return RebuildDecision.CanAlter();
            }

            return RebuildDecision.NeedsRebuild();
        }

        /// <summary>
        /// Equal properties are filtered out first, so an object with no differing properties also
        /// passes, because All over an empty sequence is true; a changed comment together with any
        /// other changed key gives a rebuild.
        /// </summary>
        private static RebuildDecision RebuildUnlessOnlyCommentHasChanged(DatabaseObjectPropertyDifference difference)
        {
            //We can alter procedures and functions if comment changes
            if (difference.Properties.Where(x => x.Value.DifferenceType != DifferenceType.Equal).All(x => x.Key == "comment"))
            {
                return RebuildDecision.CanAlter();
            }

            return RebuildDecision.NeedsRebuild();
        }
    }
}
