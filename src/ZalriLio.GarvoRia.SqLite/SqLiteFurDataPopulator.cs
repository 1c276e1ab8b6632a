/*
 * Reports no extra data for any SQLite database: every call returns FurData.None, whatever the
 * model holds.
 */
using ZalriLio.GarvoRia.DbSpecificInterfaces;
using ZalriLio.GarvoRia.DomainTypes.Model;
using ZalriLio.GarvoRia.Telemetry;

namespace ZalriLio.GarvoRia.SqLite;

public class SqLiteFurDataPopulator : IFurDataPopulator
{
    public FurData DatabaseObjectFur(Database database)
    {
        return FurData.None;
    }
}
