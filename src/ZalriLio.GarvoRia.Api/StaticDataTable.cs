/*
 * Names one static-data table and the columns to exclude from it.
 */
using ZalriLio.GarvoRia.DomainTypes.Model;

namespace ZalriLio.GarvoRia.Api;

public record StaticDataTable(ObjectName TableName, ObjectName[] ExcludedColumns);
