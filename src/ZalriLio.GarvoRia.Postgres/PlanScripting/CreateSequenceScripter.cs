/*
 * Scripts a sequence create step as one CREATE SEQUENCE statement that lists the type, increment,
 * min and max values, start, cache and the cycle text. When the sequence has a formatted owner, an
 * owner change follows through SequenceScriptingHelper.
 */
using System.Collections.Generic;
using ZalriLio.GarvoRia.Api;
using ZalriLio.GarvoRia.DbSpecificInterfaces;
using ZalriLio.GarvoRia.Postgres.Model;
using ZalriLio.GarvoRia.PlanGeneration;
using ZalriLio.GarvoRia.PlanScripting;
using static ZalriLio.GarvoRia.PlanScripting.OptionalString;
using static ZalriLio.GarvoRia.Postgres.Model.PostgresNameEscaping;
using static ZalriLio.GarvoRia.Postgres.PlanScripting.SequenceScriptingHelper;

namespace ZalriLio.GarvoRia.Postgres.PlanScripting;

internal class CreateSequenceScripter : ObjectScripter<CreateStep>
{
    protected override bool Matches(CreateStep subType) =>
        subType.ToCreate.ObjectType == PostgresObjectTypes.OTSequence;

    protected override IEnumerable<string> Sql(CreateStep step, PlanScriptingContext context)
    {
        var sequence = step.ToCreate.AsSequence();
        // The clause uses a null-conditional on OwnedBy and is wrapped in OptionalLine before it
        // is appended after the cycle text.
        var ownedByClause = OptionalLine($"OWNED BY {sequence.OwnedBy?.Escaped()}");
        yield return
            $@"CREATE SEQUENCE {sequence.Name.Escaped()}
AS {sequence.Type}
INCREMENT BY {sequence.Increment}
MINVALUE {sequence.MinValue}
MAXVALUE {sequence.MaxValue}
START {sequence.Start}
CACHE {sequence.Cache}
{sequence.Cycle}{ownedByClause};";

        if (sequence.FormattedOwner is not null)
        {
            yield return AlterOwnerScripter(sequence.FormattedOwner, sequence.Name, context);
        }
    }
}
