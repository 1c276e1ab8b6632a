/*
 * Record holding one aggregate's catalog data: its namespace and name, per-argument type, mode and
 * name arrays, state type, and transition function.
 */
namespace ZalriLio.GarvoRia.Postgres.Population
{
    public record AggregateRow(
        string Namespace,
        string Name,
        string[] ArgTypeNamespaces,
        string[] ArgTypeNames,
        char[] ArgModes,
        string[] ArgNames,
        string StateTypeNamespace,
        string StateTypeName,
        string TransitionFunctionName,
        string TransitionFunctionNamespace
    );
}
