using System.Collections.Generic;
using ZalriLio.GarvoRia.DomainTypes.Options;

namespace ZalriLio.GarvoRia.DomainTypes;

/// <summary>
/// Represents deployment options that have not been parsed into an IOptions&lt;T&gt;-derived object.
/// </summary>
/// <param name="Options">Mapping of deployment option names to their value.</param>
/// <param name="SelectedDifferenceIds">List of selected difference Ids</param>
public record GenericDeploymentOptions(Dictionary<string, string> Options, string[] SelectedDifferenceIds)
    : GenericOptions(Options)
{
    /// <summary>
    /// One instance shared by every caller, including its Options dictionary. SelectedDifferenceIds
    /// is null rather than empty, so readers must check for null before iterating.
    /// </summary>
    public static readonly GenericDeploymentOptions Default = new(new Dictionary<string, string>(), null);
}
