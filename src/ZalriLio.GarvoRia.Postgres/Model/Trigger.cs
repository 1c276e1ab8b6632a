/*
 * Presents a generic database object for a trigger as typed properties, and Build creates that
 * object from catalog values. The object is named by three parts, namespace, table and trigger,
 * which Name and TableOrViewName pull apart again. The called function is stored as a name without
 * arguments. Its literal arguments, timing, events, level, condition and transition-table names
 * sit in separate properties, and each optional one is written only when its value is non-null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalriLio.GarvoRia.Api.Model.Properties;
using ZalriLio.GarvoRia.DomainTypes.Model;
using ZalriLio.GarvoRia.DomainTypes.Model.Objects;
using ZalriLio.GarvoRia.DomainTypes.Model.Properties;
using ZalriLio.GarvoRia.Model;
using ZalriLio.GarvoRia.Model.Properties;
using ZalriLio.GarvoRia.Postgres.Lexing;

namespace ZalriLio.GarvoRia.Postgres.Model;

public class Trigger
{
    [Structural(IsKey.AsKey)]
    public ObjectReference Reference => _underlying.FullName;

    private DatabaseObject _underlying;

    public Trigger(DatabaseObject underlying)
    {
        _underlying = underlying;
    }

    /// <summary>
    /// Single requires the full name to hold exactly one ObjectName. Its last part is the trigger
    /// name, and the parts before it name the table or view.
    /// </summary>
    public ObjectName Name => new ObjectName(_underlying.FullName.Single().Parts.Last());
    public ObjectName TableOrViewName => new ObjectName(_underlying.FullName.Single().Parts.SkipLast(1).ToArray());

    public string Timing => _underlying["timing"].AsString();
    public IReadOnlyCollection<string> Events => _underlying["events"].AsStringArray();

    public string Level => _underlying["level"].AsString();

    public IReadOnlyCollection<ObjectName>? UpdateColumns => _underlying.Properties.GetValueOrDefault("updateColumns")?.AsNameArray();

    [Structural(IsKey.Not)]
    public ObjectName FunctionNameWithoutArgs => _underlying["function"].AsObjectName();

    /// <summary>
    /// The reference is built with an empty argument-type list, so it names the function's
    /// argumentless form regardless of what FunctionArguments holds.
    /// </summary>
    public ObjectReference FunctionReference => new ObjectReference(PostgresObjectTypes.OTFunction, PostgresFunctionNameManipulation.AssembleFunctionName(FunctionNameWithoutArgs, Array.Empty<TypeName>()));

    [Structural(IsKey.Not)]
    public IReadOnlyCollection<string> FunctionArguments => _underlying["functionArguments"].AsStringArray();
    /// <summary>
    /// The flag is stored as the text of bool.ToString, True or False, which Convert.ToBoolean
    /// parses back; any other stored text would throw FormatException.
    /// </summary>
    [Structural(IsKey.Not)]
    public bool IsConstraintTrigger => Convert.ToBoolean(_underlying["constraint"].AsString());
    [Structural(IsKey.Not)]
    public string? OldTableReference => _underlying.Properties.GetValueOrDefault("oldTableReference")?.AsString();
    [Structural(IsKey.Not)]
    public string? NewTableReference => _underlying.Properties.GetValueOrDefault("newTableReference")?.AsString();

    [Structural(IsKey.Not)]
    public string? WhenCondition => _underlying.Properties.GetValueOrDefault("condition")?.AsString();

#pragma warning disable RSPG002
    [Structural(IsKey.Not)]
    public string? DeferrableType => _underlying.Properties.GetValueOrDefault("deferrable")?.AsString();
#pragma warning restore RSPG002

    public static DatabaseObject Build(string @namespace, string tableName, string name, string timing, IEnumerable<string> events,
        string level, string functionNamespace, string functionName, string[] functionArgs, string? whenCondition,
        string? deferrable, bool isConstraint, string? oldTableReferenceName, string? newTableReferenceName, string[] updateColumns
    )
    {
        // The function name goes through StringifyType, so a function in pg_catalog is stored
        // without the pg_catalog prefix while any other namespace stays in the escaped name.
        return ZalriLio.GarvoRia.Model.Build.DbObject(PostgresObjectTypes.OTTrigger, new ObjectName(@namespace, tableName, name))
            .WithProperty("timing", timing.AsProperty())
            .WithProperty("events", new PropertyArray(events.Select(x=>x.AsProperty()).ToArray()))
            .WithProperty("level", level.AsProperty())
            .WithProperty("function", TypeModelUtils.StringifyType(functionNamespace, functionName).AsProperty())
            .WithArray("functionArguments", functionArgs.Select(x=>x.AsProperty()).ToArray())
            .WithPropertyIfNotNull("condition", whenCondition?.AsProperty())
            .WithPropertyIfNotNull("deferrable", deferrable?.AsProperty())
            .WithProperty("constraint", isConstraint.ToString().AsProperty())
            .WithPropertyIfNotNull("oldTableReference", oldTableReferenceName?.AsProperty())
            .WithPropertyIfNotNull("newTableReference", newTableReferenceName?.AsProperty())
            .WithPropertyIfNotNull("updateColumns", updateColumns?.AsProperty());
    }
}
