/*
 * Scripts a sequence drop step as one DROP SEQUENCE statement on the escaped full name.
 */
using System.Collections.Generic;
using ZalriLio.GarvoRia.Api;
using ZalriLio.GarvoRia.DbSpecificInterfaces;
using ZalriLio.GarvoRia.Postgres.Model;
using ZalriLio.GarvoRia.PlanGeneration;
using ZalriLio.GarvoRia.PlanScripting;

namespace ZalriLio.GarvoRia.Postgres.PlanScripting;

internal class DropSequenceScripter : ObjectScripter<DropStep>
{
    protected override bool Matches(DropStep subType) => subType.ToDrop.ObjectType == PostgresObjectTypes.OTSequence;

    protected override IEnumerable<string> Sql(DropStep step, PlanScriptingContext context)
    {
        // Unlike the owner change, this always uses the SEQUENCE keyword, whatever the database
        // flavor.
        yield return "DROP SEQUENCE " + step.ToDrop.FullName.Escaped() + ";";
    }
}
