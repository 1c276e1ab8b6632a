/*
 * Holds record types, all marked obsolete, for a difference between two data-table values. They
 * carry source and target rows, column positions mapped between source and target schema and data,
 * and a difference kind per row; the main record matches another only by plain record equality.
 */
using System;
using System.Collections.Generic;
using ZalriLio.GarvoRia.DomainTypes.Model.Properties;
using DomainModel = ZalriLio.GarvoRia.DomainTypes.Model;

namespace ZalriLio.GarvoRia.Api;

[Obsolete("Replaced by DataTableDifference, a subclass of ObjectPropertyDifferences")]
public record DataPropertyDifference(
    DifferenceType DifferenceType,
    RowData? SourceValue,
    RowData? TargetValue,
    MappedColumns ColumnMappings,
    RowDifference[] RowDifferenceTypes)
    : PropertyDifferenceBase(DifferenceType)
{
    public override bool EffectiveMatch(PropertyDifferenceBase other, IEqualityComparer<(DomainModel.ObjectReference, DomainModel.ObjectReference)>? objectReferenceEqualityComparer = null)
    {
        // Matches only another DataPropertyDifference whose positional members are all equal under
        // record equality, where the array member is compared by reference, not element by
        // element.
        return other is DataPropertyDifference typedOther && Equals(typedOther);
    }
}

[Obsolete("Replaced by the values from ZalriLio.GarvoRia.DomainTypes.Model.Properties.CombinedDatatableModificationSet")]
public record struct MappedColumns(MappedColumn[]? KeyColumns, MappedColumn[]? ValueColumns);

[Obsolete("Replaced with ZalriLio.GarvoRia.DomainTypes.Model.Properties.MappedColumns")]
public record struct MappedColumn(int? InSourceSchema, int? InSourceData, int? InTargetSchema, int? InTargetData);

[Obsolete("Replaced with ZalriLio.GarvoRia.DomainTypes.Model.Properties.RowState")]
public record struct RowDifference(DifferenceType DifferenceType, int? SourceRowIndex, int? TargetRowIndex);
