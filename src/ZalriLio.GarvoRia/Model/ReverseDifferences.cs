/*
 * Run creates a fresh visitor and visits the root difference. Most overrides let base.Visit
 * produce the node, then copy it with a with-expression that flips its DifferenceType and swaps
 * the source and target fields that node carries. Row differences and column mappings are rebuilt
 * here as well, so indices and column names stay paired with the swapped values.
 */
using System.Linq;
using ZalriLio.GarvoRia.Api;
using ZalriLio.GarvoRia.Model.Properties;

namespace ZalriLio.GarvoRia.Model;

/// <summary>
/// Produces a copy of a difference tree in which source and target swap sides, so OnlyInSource becomes
/// OnlyInTarget and every source/target pair is exchanged.
/// </summary>
public class ReverseDifferences : DifferenceVisitor
{
    public static DatabaseDifference Run(DatabaseDifference input)
        => new ReverseDifferences().Visit(input);

    /// <summary>
    /// The object references are exchanged along with the difference kind.
    /// </summary>
    protected override DatabaseObjectPropertyDifference Visit(DatabaseObjectPropertyDifference input)
        => base.Visit(input) with
        {
            DifferenceType = Reverse(input.DifferenceType),
            SourceReference = input.TargetReference,
            TargetReference = input.SourceReference
        };

    /// <summary>
    /// Unlike the other overrides, this one copies the input directly without calling base.Visit,
    /// and it swaps the two string values.
    /// </summary>
    protected override StringPropertyDifference Visit(StringPropertyDifference input)
        => input with
        {
            DifferenceType = Reverse(input.DifferenceType),
            ValueInSource = input.ValueInTarget,
            ValueInTarget = input.ValueInSource
        };

    /// <summary>
    /// At this level only the difference kind is flipped, because no source or target fields are
    /// set here.
    /// </summary>
    protected override DatabaseObjectListPropertyDifference Visit(DatabaseObjectListPropertyDifference input)
        => base.Visit(input) with
        {
            DifferenceType = Reverse(input.DifferenceType),
        };

    /// <summary>
    /// Besides swapping the two values, the per-row kinds and the column mappings are reversed, so
    /// they describe the swapped data consistently.
    /// </summary>
    protected override DataPropertyDifference Visit(DataPropertyDifference input)
        => base.Visit(input) with
        {
            DifferenceType = Reverse(input.DifferenceType),
            SourceValue = input.TargetValue,
            TargetValue = input.SourceValue,
            RowDifferenceTypes = Reverse(input.RowDifferenceTypes),
            ColumnMappings = Reverse(input.ColumnMappings),
        };

    protected override PropertyArrayDifference Visit(PropertyArrayDifference input)
        => base.Visit(input) with
        {
            DifferenceType = Reverse(input.DifferenceType),
        };

    protected override PropertyBagDifference Visit(PropertyBagDifference input)
        => base.Visit(input) with
        {
            DifferenceType = Reverse(input.DifferenceType),
        };

    private RowDifference[] Reverse(RowDifference[] input)
    {
        // A new array of the same length is filled, which leaves the input's rows untouched.
        var ret = new RowDifference[input.Length];
        for (var i = 0; i < input.Length; i++)
        {
            // The old target index is passed where the old source index went. For example, an
            // OnlyInSource row with SourceRowIndex 4 and TargetRowIndex 2 becomes new
            // RowDifference(OnlyInTarget, 2, 4).
            ret[i] = new RowDifference(Reverse(input[i].DifferenceType), input[i].TargetRowIndex, input[i].SourceRowIndex);
        }

        return ret;
    }

    /// <summary>
    /// Changed, unchanged and any other kinds read the same from either side, so only OnlyInSource and
    /// OnlyInTarget trade places.
    /// </summary>
    private DifferenceType Reverse(DifferenceType input)
        => input switch
        {
            DifferenceType.OnlyInSource => DifferenceType.OnlyInTarget,
            DifferenceType.OnlyInTarget => DifferenceType.OnlyInSource,
            _ => input,
        };

    /// <summary>
    /// Key columns and value columns are reversed separately, so each keeps its role.
    /// </summary>
    private MappedColumns Reverse(MappedColumns input)
        => new(Reverse(input.KeyColumns), Reverse(input.ValueColumns));

    /// <summary>
    /// Each column's target schema and data names move into the first two constructor positions and
    /// the source names into the last two, swapping sides.
    /// </summary>
    private MappedColumn[] Reverse(MappedColumn[] input)
        => input.Select(x => new MappedColumn(x.InTargetSchema, x.InTargetData, x.InSourceSchema, x.InSourceData)).ToArray();
}
