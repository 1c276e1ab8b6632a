/*
 * Supplies no extra fur data for Snowflake, returning FurData.None for every database.
 */
using ZalriLio.GarvoRia.Telemetry;
using ZalriLio.GarvoRia.DomainTypes.Model;
using ZalriLio.GarvoRia.DbSpecificInterfaces;

namespace ZalriLio.GarvoRia.Snowflake;

public class SnowflakeFurDataPopulator: IFurDataPopulator
{
    public FurData DatabaseObjectFur(Database database)
    {
        return FurData.None;
    }
}
