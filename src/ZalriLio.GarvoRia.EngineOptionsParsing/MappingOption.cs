/*
 * Describes an optional, array-valued engine option whose key and display name come from the
 * constructor. This lets one class back both the source-schemas and the target-schemas options.
 * Parsing goes through the shared descriptor helper.
 */
using System.Diagnostics.CodeAnalysis;
using ZalriLio.GarvoRia.DomainTypes.Options;
using ZalriLio.GarvoRia.EngineShared.Options;
using ZalriLio.GarvoRia.Error;

namespace ZalriLio.GarvoRia.EngineOptionsParsing;

public class MappingOption : IEngineOption<string[]>
{
    private string _optionName;
    private string _name;

    public MappingOption(string optionName, string name)
    {
        _optionName = optionName;
        _name = name;
    }

    /// <summary>
    /// A new metadata record is built on every access, and both instances share the same
    /// description text.
    /// </summary>
    public OptionMetadata Metadata
    {
        get
        {
            return new OptionMetadata(_optionName,
                _name,
                "A list of container names (often known as schemas). GarvoRia will map each SourceSchema in the list to the TargetSchema at the same position in the list.",
                IsOptional: true,
                IsArray: true
            );
        }
    }

    public bool TryParse(GenericOptions input,
        [NotNullWhen(true)] out object? result,
        [NotNullWhen(false)] out (ErrorCode errorCode, SensitiveString errorMessage)? error)
    {
        return OptionDescriptorShared.TryParse(Metadata, input, out result, out error);
    }
}
