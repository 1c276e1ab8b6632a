using JetBrains.Annotations;

namespace ZalriLio.GarvoRia.Api.Options;

/// <summary>
/// Metadata about an option for an engine
/// </summary>
[PublicAPI]
public record OptionMetadata(string Key, string Name, string Description, bool IsOptional = false,
    string? DefaultValue = null, bool IsArray = false, string?[]? AllowedValues = null, bool IsVisible = true);
