/*
 * Pairs a serialized model with its FurData in one record.
 */
using ZalriLio.GarvoRia.DomainTypes;
using ZalriLio.GarvoRia.Telemetry;

namespace ZalriLio.GarvoRia.CompareEngineApi.Engine;

public record ModelResult2(Serializable SerializedModel, FurData FurData);
