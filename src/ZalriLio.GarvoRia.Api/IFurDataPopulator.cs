/*
 * Produces FurData describing the objects of a database model.
 */
using ZalriLio.GarvoRia.Api.Engine;
using ZalriLio.GarvoRia.Api.Model;

namespace ZalriLio.GarvoRia.Api;

public interface IFurDataPopulator
{
    FurData DatabaseObjectFur(Database database);
}
