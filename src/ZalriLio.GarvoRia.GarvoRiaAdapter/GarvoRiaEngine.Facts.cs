/*
 * Exposes this engine's serializer, builds usage facts, and turns one property difference into the
 * CLI's Difference. Each fact set is a string-to-string FurData. Per-database facts combine the
 * top-level object count with the populator's own facts. Comparison facts prefix each side's
 * database facts with source or target and add difference and post-filter counts. Script facts
 * record length, warning count and duration.
 */
using ZalriLio.GarvoRia.Api;
using ZalriLio.GarvoRia.CompareEngineApi.Output;
using ZalriLio.GarvoRia.DbSpecificInterfaces;
using ZalriLio.GarvoRia.DomainTypes;
using ZalriLio.GarvoRia.DomainTypes.Model;
using ZalriLio.GarvoRia.Model.Comparison;
using ZalriLio.GarvoRia.Telemetry;

namespace ZalriLio.GarvoRia.GarvoRiaAdapter
{
    public partial class GarvoRiaEngine
    {
        /// <summary>
        /// The migrating, format-switching serializer this engine reads and writes models with.
        /// </summary>
        internal IDatabaseSerializer DatabaseSerializer => _databaseSerializer;

        /// <summary>
        /// The usage facts each operation reports: counts and sizes only, never names or SQL.
        /// </summary>
        internal static class DatabaseFurFacts
        {
            /// <summary>
            /// The count covers the model's top-level Objects list, and it is combined with
            /// whatever the populator derives from the same model.
            /// </summary>
            public static FurData GetFurDataForDatabase(Database model, IFurDataPopulator furDataPopulator) =>
                FurSupport.CombineFurData(
                    Facts(("objectCount", model.Objects.Count)),
                    furDataPopulator.DatabaseObjectFur(model));

            /// <summary>
            /// differenceCount skips Equal entries, so comparing 10 objects with 3 changed gives 3.
            /// postFilterCount is 0 when no filter is given.
            /// </summary>
            public static FurData GetFurDataForComparison(Database source, Database target,
                DatabaseObjectListPropertyDifference differences, Filter? filter, IFurDataPopulator furDataPopulator) =>
                FurSupport.CombineFurData(
                    FurSupport.ApplyPrefixToFurData("source", GetFurDataForDatabase(source, furDataPopulator)),
                    FurSupport.ApplyPrefixToFurData("target", GetFurDataForDatabase(target, furDataPopulator)),
                    Facts(("differenceCount", differences.Objects.Count(x => x.DifferenceType != DifferenceType.Equal)),
                        ("postFilterCount", filter?.PostFilters.Count() ?? 0)));

            public static FurData GetFurDataForScriptGeneration(DeploymentScript script) =>
                Facts(("scriptLength", script.Script.Length), ("warningCount", script.Warnings.Length));

            /// <summary>
            /// The cast truncates to whole milliseconds, so 1.9 ms gives 1.
            /// </summary>
            public static FurData GetFurDataForScriptExecution(TimeSpan duration) =>
                Facts(("durationMilliseconds", (long)duration.TotalMilliseconds));

            /// <summary>
            /// Keys must be distinct, since ToDictionary throws on a repeated one, and each value
            /// is stored as the number's decimal text.
            /// </summary>
            static FurData Facts(params (string key, long value)[] facts) =>
                new(facts.ToDictionary(x => x.key, x => x.value.ToString()));
        }

        /// <summary>
        /// One difference as the CLI shows it: its id, its type's name, and each existing side
        /// with the SQL that creates it.
        /// </summary>
        internal Difference WithCreationSql(DatabaseObjectPropertyDifference difference, ComparisonOptions comparisonOptions) =>
            new(engine.GenerateDifferenceId(difference, comparisonOptions),
                difference.DifferenceType.ToString(),
                WithSql(difference.SourceName, difference.ReconstructSourceObject, difference.ObjectType),
                WithSql(difference.TargetName, difference.ReconstructTargetObject, difference.ObjectType));
    }
}
