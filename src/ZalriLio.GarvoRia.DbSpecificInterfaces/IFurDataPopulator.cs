/*
 * Builds FurData, a telemetry type, for a database model.
 */
using ZalriLio.GarvoRia.DomainTypes.Model;
using ZalriLio.GarvoRia.Telemetry;

namespace ZalriLio.GarvoRia.DbSpecificInterfaces;

public interface IFurDataPopulator
{
    FurData DatabaseObjectFur(Database database);
}
