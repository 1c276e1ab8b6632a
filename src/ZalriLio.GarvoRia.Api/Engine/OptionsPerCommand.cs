using System;
using ZalriLio.GarvoRia.Api.Options;

namespace ZalriLio.GarvoRia.Api.Engine;

/// <summary>
/// <list type="bullet">
/// <item>
///
/// <description> <paramref name="ModelOptions"/> contains information about the options that can be specified when
/// Creating or Filtering/Finalising a Model</description></item>
/// <item>
///
/// <description>ComparisonOptions contains information about the options that can be specified when
/// Comparing models or Merging differences into an existing database.
/// Please see the documentation of each respective API for more information.
/// </description></item>
/// <item>
///
/// <description><see cref="GenerationOptions"/> contains information about the options that can be specified when
/// creating a deployment.</description></item>
/// </list>
/// </summary>
public record OptionsPerCommand(
    OptionMetadata[] ModelOptions, OptionMetadata[] ComparisonOptions, OptionMetadata[] GenerationOptions)
{
    /// <summary>
    /// Shared instance for engines that accept no options. Array.Empty returns cached zero-length
    /// arrays, so each command reports an empty list rather than null, and nothing can be added to
    /// them.
    /// </summary>
    public static readonly OptionsPerCommand None = new(Array.Empty<OptionMetadata>(), Array.Empty<OptionMetadata>(), Array.Empty<OptionMetadata>());
}
