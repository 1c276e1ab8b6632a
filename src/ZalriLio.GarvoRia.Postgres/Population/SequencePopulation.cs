/*
 * Reads Postgres sequence definitions from the catalog and turns each row into a model sequence,
 * gathered into a DatabaseObjectList. The async entry point asks the query provider for a sequence
 * query and returns an empty list without touching the connection when none is given. Otherwise
 * the adapter maps rows into the private record and the synchronous overload builds one model
 * object per row, consulting the privileges feature flag each time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ZalriLio.GarvoRia.Api;
using ZalriLio.GarvoRia.DbSpecificInterfaces;
using ZalriLio.GarvoRia.DomainTypes.Model.Objects;
using ZalriLio.GarvoRia.Model;
using ZalriLio.GarvoRia.Postgres.Model.Roles;

namespace ZalriLio.GarvoRia.Postgres.Population;

internal static class SequencePopulation
{
    public static async Task<DatabaseObjectList> PopulateSequences(
        ICatalogQueryProvider catalogQueryProvider,
        IDatabaseAdapter connection,
        IRgcFeatureFlags featureFlags)
    {
        var query = catalogQueryProvider.SequenceQuery();
        if (query is null)
        {
            return new DatabaseObjectList(Array.Empty<DatabaseObject>());
        }

        var rows = await connection.QueryAsync<Sequence>(query);
        return PopulateSequences(rows, featureFlags);
    }

    private static DatabaseObjectList PopulateSequences(IEnumerable<Sequence> rows, IRgcFeatureFlags featureFlags)
    {
        var databaseObjects = rows
            .Select<Sequence, DatabaseObject>(row =>
            {
                // Positional deconstruction follows the record's parameter order, so several
                // same-typed long and string values would swap silently if that order changed.
                var (nspName,
                    relName,
                    typName,
                    seqStart,
                    seqIncrement,
                    seqMax,
                    seqMin,
                    seqCache,
                    seqCycle,
                    rtName,
                    rtNamespace,
                    rtColumn,
                    privileges,
                    owner) = row;

                // With the flag off, both owner and privileges reach the model as null.
                var selectedOwner = featureFlags.PostgresPrivileges
                    ? owner
                    : null;

                // The null-conditional keeps a null parse result as null instead of throwing.
                var aclPrivileges = featureFlags.PostgresPrivileges
                    ? PrivilegeFromCatalog.FromAclFormat(privileges, owner, false)
                        ?.ToArray()
                    : null;

                // Build takes a different order than the record: increment, min, max, start, and
                // namespace before name.
                return Model.Sequence.Build(
                    nspName,
                    relName,
                    typName,
                    seqIncrement,
                    seqMin,
                    seqMax,
                    seqStart,
                    seqCache,
                    seqCycle,
                    rtNamespace,
                    rtName,
                    rtColumn,
                    selectedOwner,
                    aclPrivileges);
            })
            .ToList();

        return new DatabaseObjectList(databaseObjects);
    }

    private sealed record Sequence(
        string NspName,
        string RelName,
        string TypName,
        long SeqStart,
        long SeqIncrement,
        long SeqMax,
        long SeqMin,
        long SeqCache,
        bool SeqCycle,
        string RtName,
        string RtNamespace,
        string RtColumn,
        string[] Privileges,
        string Owner);
}
