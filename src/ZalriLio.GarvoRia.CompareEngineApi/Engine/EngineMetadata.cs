/*
 * Describes an engine: the operations it supports, its object types and the options each command
 * takes.
 */
using ZalriLio.GarvoRia.DomainTypes.Options;

namespace ZalriLio.GarvoRia.CompareEngineApi.Engine;

public record EngineMetadata(
    SupportedOperations SupportedOperations,
    ObjectTypeMetadata[] ObjectTypes,
    OptionsPerCommand OptionsPerCommand);
