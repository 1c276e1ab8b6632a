/*
 * Groups supported operations, object type metadata and per-command option metadata into one
 * record compared by value.
 */
using ZalriLio.GarvoRia.Api.Options;

namespace ZalriLio.GarvoRia.Api.Engine;

public record EngineMetadata(SupportedOperations SupportedOperations, ObjectTypeMetadata[] ObjectTypes, OptionsPerCommand OptionsPerCommand);
