/*
 * Chooses the object model format: Json, Rgmf, or left unspecified.
 */
using ZalriLio.GarvoRia.DomainTypes.Model;

namespace ZalriLio.GarvoRia.Api;

public enum ObjectModelFormatOption
{
    Json,
    Rgmf,
    Unspecified
}
