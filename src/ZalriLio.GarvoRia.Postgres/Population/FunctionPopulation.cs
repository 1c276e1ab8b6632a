/*
 * Reads function and procedure rows from the catalog query, maps them with Dapper into FunctionRow
 * records, and turns each row into a Function or Procedure model object. Array type handlers are
 * registered before the query runs so array columns can bind. ZipArgs lines up each row's
 * per-argument arrays and uses PadDefaults to attach defaults to the right arguments. Owner and
 * privileges are filled in only when the PostgresPrivileges flag is on and are null otherwise.
 * Unknown kinds, modes or volatilities throw, and so do functions whose Text is empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Dapper;
using ZalriLio.GarvoRia.Api;
using ZalriLio.GarvoRia.DbSpecificInterfaces;
using ZalriLio.GarvoRia.DomainTypes.Model.Objects;
using ZalriLio.GarvoRia.Error;
using ZalriLio.GarvoRia.Model;
using ZalriLio.GarvoRia.Postgres.Model;
using static ZalriLio.GarvoRia.Postgres.Model.Function;
using ZalriLio.GarvoRia.Postgres.Model.Roles;
using ZalriLio.GarvoRia.Telemetry;

namespace ZalriLio.GarvoRia.Postgres.Population;

static class FunctionPopulation
{
    public static async Task<DatabaseObjectList> PopulateFunctions(
        ICatalogQueryProvider catalogQueryProvider,
        IDatabaseAdapter connection,
        IRgcFeatureFlags featureFlags)
    {
        // These handlers go into Dapper's global SqlMapper registry and must be in place before
        // QueryAsync so that string[] and char[] row fields can be materialized.
        SqlMapper.AddTypeHandler(new GenericArrayHandler<string>());
        SqlMapper.AddTypeHandler(new GenericArrayHandler<char>());
        return FindFunctions(await connection.QueryAsync<FunctionRow>(catalogQueryProvider.FunctionQuery()), featureFlags);
    }

    static DatabaseObjectList FindFunctions(IEnumerable<FunctionRow> procs, IRgcFeatureFlags featureFlags)
    {
        var dbObjects = new List<DatabaseObject>();
        foreach (var proc in procs)
        {
            switch (proc.Kind)
            {
                case 'f': // regular function
                    RgcAssertions.FailIf(proc.ReturnTypeName == null,
                        SensitiveString.KnownSafe("expected to get return type details for a function"));

                    // A regular function with a null or empty Text is taken to use the sql_body
                    // form and is rejected rather than built without a body.
                    if (string.IsNullOrEmpty(proc.Text))
                    {
                        throw new RgcException(ErrorCode.UnsupportedDatabaseFeature,
                            SensitiveString.From($"The function {proc.Name} was declared using the sql_body form, which is not yet supported."));
                    }

                    // FromAclFormat may return null, so the ?. passes null on as the privilege
                    // list instead of throwing.
                    dbObjects.Add(Function.Build(proc.Namespace, proc.Name, ZipArgs(proc), proc.Text, proc.ReturnTypeName,
                        proc.Language,
                        VolatilityString(proc.Volatility), proc.BinaryName,
                        featureFlags.PostgresPrivileges ? proc.Owner : null,
                        featureFlags.PostgresPrivileges
                            ? PrivilegeFromCatalog.FromAclFormat(proc.Privileges, proc.Owner, false)?.ToArray()
                            : null
                    ));

                    break;
                case 'p': // procedure
                    dbObjects.Add(Procedure.Build(proc.Namespace, proc.Name, ZipArgs(proc), proc.Text, proc.Language,
                        featureFlags.PostgresPrivileges ? proc.Owner : null,
                        featureFlags.PostgresPrivileges
                            ? PrivilegeFromCatalog.FromAclFormat(proc.Privileges, proc.Owner, false)?.ToArray()
                            : null
                    ));
                    break;
                // aggregates and window functions fall through to the error condition
                default:
                    throw RgcAssertions.UnhandledException(SensitiveString.KnownSafe($"unknown pg_proc prokind {proc.Kind}"));
            }
        }

        return new DatabaseObjectList(dbObjects);
    }

    /// <summary>
    /// Builds one argument object per catalog argument, leaving out TABLE-mode entries.
    /// </summary>
    static ArgumentFromCatalog[] ZipArgs(FunctionRow procResult)
    {
        var nArgs = procResult.ArgTypeNames.Length;
        // A null mode array means every argument is IN, and a null name array means no argument is
        // named; those names become "" below.
        var modes = procResult.ArgModes ?? Enumerable.Repeat('i', nArgs).ToArray();
        var names = procResult.ArgNames ?? Enumerable.Repeat((string)null, nArgs).ToArray();
        var defaults = PadDefaults(procResult, modes);
        // The check covers only modes and names; PadDefaults always sizes its result to the modes
        // length.
        if (modes.Length != nArgs || names.Length != nArgs)
        {
            throw RgcAssertions.UnhandledException(SensitiveString.KnownSafe("Got arrays of different lengths for function argument metadata"));
        }

        var args = new List<ArgumentFromCatalog>();
        for (var i = 0; i < nArgs; i++)
        {
            if (modes[i] != 't') // 't' is implicitly included in the parent object if required
            {
                args.Add(new ArgumentFromCatalog(procResult.ArgTypeNames[i], ModeString(modes[i]), names[i] ?? "", defaults[i]));
            }
        }

        return args.ToArray();
    }

    /// <summary>
    /// Right-aligns the default expressions onto the arguments that can take one. Stack pushes the
    /// split expressions in order, so the last expression is popped first while the loop walks
    /// backwards. Example: modes i,i,o,i with expressions "1","2" give index 3 "2", index 2 null,
    /// index 1 "1" and index 0 null once the stack is empty.
    /// </summary>
    static string[] PadDefaults(FunctionRow procResult, IReadOnlyList<char> argModes)
    {
        var n = argModes.Count;
        var defaults = new Stack<string>(PopulationUtils.SplitExpressions(procResult.ArgDefaults));
        var paddedDefaults = new string[n];
        for (var i = n - 1; i >= 0; i--)
        {
            // OUT and TABLE arguments never take a default and do not use one up from the stack.
            paddedDefaults[i] = argModes[i] is 'o' or 't' ? null : defaults.PopOrDefault();
        }

        return paddedDefaults;
    }

    /// <summary>
    /// Turns a one-letter argument mode into its SQL keyword and throws on any other letter.
    /// </summary>
    static string ModeString(char mode)
    {
        return mode switch
        {
            'i' => "IN",
            'o' => "OUT",
            'b' => "INOUT",
            'v' => "VARIADIC",
            't' => "TABLE",
            _ => throw RgcAssertions.UnhandledException(SensitiveString.KnownSafe($"Unknown function mode returned by query: {mode}"))
        };
    }
        
    /// <summary>
    /// Turns a one-letter volatility code into its SQL keyword and throws on any other letter.
    /// </summary>
    static string VolatilityString(char volatility)
    {
        return volatility switch
        {
            'i' => "IMMUTABLE",
            's' => "STABLE",
            'v' => "VOLATILE",
            _ => throw RgcAssertions.UnhandledException(SensitiveString.KnownSafe($"Unknown function volatility returned by query: {volatility}"))
        };
    }

    /// <summary>
    /// Dapper fills this record through its constructor, so the parameter names and types must fit
    /// the columns the function query returns.
    /// </summary>
    sealed record FunctionRow(
        string Namespace,
        string Name,
        string[] ArgTypeNames,
        char[] ArgModes,
        string[] ArgNames,
        string ArgDefaults,
        string ReturnTypeName,
        string Language,
        char Volatility,
        char Kind,
        string Text,
        string BinaryName,
        string[] Privileges,
        string Owner);
}
