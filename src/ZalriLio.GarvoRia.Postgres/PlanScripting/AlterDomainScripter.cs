/*
 * Scripts the only in-place change allowed on a domain, which is a new owner. SplitDifferences
 * separates the owner difference from all the others. Any other non-equal difference fails the
 * assertion, because such changes are expected to come as a rebuild. If the owner is unchanged,
 * nothing is emitted; otherwise the source domain is rebuilt from the owner difference to read its
 * name and formatted owner.
 */
using ZalriLio.GarvoRia.Api;
using ZalriLio.GarvoRia.Api.Model.Properties;
using ZalriLio.GarvoRia.Comparison;
using ZalriLio.GarvoRia.DbSpecificInterfaces;
using ZalriLio.GarvoRia.Model.Comparison;
using ZalriLio.GarvoRia.PlanScripting;
using ZalriLio.GarvoRia.Postgres.Model;
using static ZalriLio.GarvoRia.Error.RgcAssertions;

namespace ZalriLio.GarvoRia.Postgres.PlanScripting
{
    public class AlterDomainScripter : ObjectScripter<AlterStep>
    {
        protected override bool Matches(AlterStep step)
        {
            return step.ObjectDifference.ObjectType == PostgresObjectTypes.OTDomain;
        }

        protected override IEnumerable<string> Sql(AlterStep step, PlanScriptingContext context)
        {
            var (ownerDifference, otherDifferences) = step.ObjectDifference.SplitDifferences("owner");

            FailIf(otherDifferences.DifferenceType != DifferenceType.Equal,
                "Domain types other than owner changes should have caused a rebuild.");

            if (ownerDifference.DifferenceType == DifferenceType.Equal)
                yield break;

            var sourceDomain = ownerDifference.ReconstructSourceObject().AsDomain();

            yield return $"ALTER DOMAIN {sourceDomain.Name.Escaped()} OWNER TO {sourceDomain.FormattedOwner};";
        }
    }
}
