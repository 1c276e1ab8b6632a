/*
 * Loads the optional filter file named by the "filter-file" option and returns the parsed Filter,
 * reporting failures through the error tuple instead of by throwing. If the option is absent, the
 * result is an empty filter. Otherwise the path is checked, the file is read, and the text is
 * passed to FilterDeserializer.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using ZalriLio.GarvoRia.Api;
using ZalriLio.GarvoRia.DomainTypes.Options;
using ZalriLio.GarvoRia.EngineShared.Options;
using ZalriLio.GarvoRia.Error;
using ZalriLio.GarvoRia.FileSystem;
using FilePath = ZalriLio.GarvoRia.FileSystem.FilePath;

namespace ZalriLio.GarvoRia.EngineOptionsParsing;

public class FilterFileOption : IEngineOption<Filter>
{
    public OptionMetadata Metadata { get; } = new("filter-file",
       "comparison filter",
       "The path to a filter file. The file format is currently documented at https://github.com/zalrilio/GarvoRia/blob/main/docs/filters-howto.md",
       IsOptional: true
    );

    public bool TryParse(GenericOptions input,
        [NotNullWhen(true)] out object? result,
        [NotNullWhen(false)] out (ErrorCode errorCode, SensitiveString errorMessage)? error)
    {
        // Leaving the option out is valid and means there are no post filters at all.
        if (!Metadata.TryGet(input, out var filterFile))
        {
            result = new Filter(Array.Empty<PostFilter>());
            error = null;
            return true;
        }

        // A value that is present but blank or whitespace-only is rejected, not treated as absent.
        if (string.IsNullOrWhiteSpace(filterFile))
        {
            result = null;
            error = (ErrorCode.InvalidEngineOption,
                SensitiveString.KnownSafe($"Engine option {Metadata.Name} ({Metadata.Key}) requires a value if specified."));
            return false;
        }

        // This runs outside the try blocks, so anything it throws goes to the caller instead of
        // becoming an error tuple.
        ExistingFilePath filterFilePath = new FilePath(filterFile).AssertExists();
        string filterText;
        try
        {
            filterText = File.ReadAllText(filterFilePath.Value);
        }
        catch (Exception e)
        {
            result = null;
            error = (ErrorCode.InvalidFilterFile,
                $"Failed to read filter file: {e.Message}");
            return false;
        }

        try
        {
            result = FilterDeserializer.Deserialize(filterText);
        }
        catch (RgcException ex)
        {
            result = null;
            error = (ex.ErrorCode, ex.SensitiveMessage);
            return false;
        }
        catch (Exception e)
        {
            result = null;
            error = (ErrorCode.InvalidFilterFile,
                $"Failed to parse filter file: {e.Message}");
            return false;
        }

        error = null;
        return true;
    }
}
