/*
 * A warning attached to a plan step, holding an identifier and a readable message.
 */
#nullable enable
namespace ZalriLio.GarvoRia.EngineApi;

public record StepWarning(string WarningId, string Message);
