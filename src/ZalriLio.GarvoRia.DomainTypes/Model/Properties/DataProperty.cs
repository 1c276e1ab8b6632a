/*
 * A property whose value is a block of tabular row data.
 */
using ZalriLio.GarvoRia.Api.Model.Properties;

namespace ZalriLio.GarvoRia.DomainTypes.Model.Properties;

public class DataProperty : Property
{
    public DataProperty(RowData data)
    {
        Data = data;
    }

    public RowData Data { get; }
}
