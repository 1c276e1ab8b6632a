/*
 * Scripts aggregate creation as one CREATE AGGREGATE statement, handling only create steps whose
 * object type is aggregate.
 */
using ZalriLio.GarvoRia.Api;
using ZalriLio.GarvoRia.DbSpecificInterfaces;
using ZalriLio.GarvoRia.Postgres.Lexing;
using ZalriLio.GarvoRia.Postgres.Model;
using ZalriLio.GarvoRia.PlanScripting;

namespace ZalriLio.GarvoRia.Postgres.PlanScripting.Aggregate;

public class CreateAggregateScripter: ObjectScripter<CreateStep>
{
    /// <summary>
    /// Placeholders: {0} the aggregate name with its argument list, {1} the state function, {2} the
    /// state type; no other aggregate options are written.
    /// </summary>
    const string Template = "CREATE AGGREGATE {0} (\n    SFUNC = {1},\n    STYPE = {2}\n);";
    
    protected override bool Matches(CreateStep subType)
    {
        return subType.ToCreate.ObjectType == PostgresObjectTypes.OTAggregate;
    }

    protected override IEnumerable<string> Sql(CreateStep step, PlanScriptingContext context)
    {
        var aggregate = step.ToCreate.AsAggregate();

        // Only the name goes through function-name formatting because it carries arguments; SFunc
        // and SType are escaped as plain names.
        yield return string.Format(
            Template,
            PostgresFunctionNameManipulation.FormatFunctionName(aggregate.NameIncludingArguments),
            PostgresNameEscaping.Escaped(aggregate.SFunc),
            PostgresNameEscaping.Escaped(aggregate.SType));
    }
}
