/*
 * Holds one shared instance of each engine option and groups them by operation. Its methods turn
 * raw generic options into typed settings records for serialization, comparison, deployment and
 * script runs. Each Parse method builds a GenericOptionsParser over its group, adding any extra
 * options the caller supplies, then parses the input. It reads each value back using the same
 * option instance. Comparison parsing also checks the two schema lists against each other and maps
 * string choices to booleans.
 */
using System.Linq;
using ZalriLio.GarvoRia.Api;
using ZalriLio.GarvoRia.DomainTypes;
using ZalriLio.GarvoRia.DomainTypes.Options;
using ZalriLio.GarvoRia.EngineShared.Options;
using ZalriLio.GarvoRia.Error;

namespace ZalriLio.GarvoRia.EngineOptionsParsing;

public static class OptionsParsing
{
    public static readonly FilterFileOption FilterFileOption = new();
    public static readonly BooleanOption IncludeCommentHeaderOption = new(new(
        "include-comment-header",
        "Include comment header",
        "Include a comment in the header of generated scripts (e.g. version number)",
        IsOptional: true,
        DefaultValue: "true"
    ));
    public static readonly ModelFormatOption ModelFormatOption = new();
    /// <summary>
    /// Both mapping options use the same class and differ only in key and display name.
    /// ParseComparisonOptions pairs their lists by position.
    /// </summary>
    public static readonly MappingOption SourceSchemasOption = new("source-schemas", "Source Schemas");
    public static readonly MappingOption TargetSchemasOption = new("target-schemas", "Target Schemas");
    public static readonly BooleanOption OmitSchemaNamesOption = new(new(
        "omit-schema-names",
        "Omit schema names",
        "Omit schema names from comparisons and deployment scripts",
        IsOptional: true,
        DefaultValue: "false"
    ));
    public static readonly NewlineHandlingOption NewlineHandlingOption = new();
    public static readonly DetectRenamesOption DetectRenamesOption = new();

    public static readonly UseDatabaseOption UseDatabaseOption = new();

    /// <summary>
    /// OmitSchemaNamesOption is in both the deployment group and the comparison group, so the same
    /// input key feeds both parsed records.
    /// </summary>
    public static readonly IEngineOption[] AllDeploymentOptions =
    [
        IncludeCommentHeaderOption,
        OmitSchemaNamesOption,
    ];

    public static readonly IEngineOption[] AllSerializationOptions =
    [
        ModelFormatOption
    ];

    public static readonly IEngineOption[] AllComparisonOptions =
    [
        FilterFileOption,
        SourceSchemasOption,
        TargetSchemasOption,
        OmitSchemaNamesOption,
        NewlineHandlingOption,
        DetectRenamesOption,
    ];

    public static readonly IEngineOption[] AllRunScriptOptions =
    [
        UseDatabaseOption,
    ];

    public static SerializationOptions ParseSerializationOptions(
        GenericOptions options,
        IEngineOption[]? possibleExtraOptions = null)
    {
        // Union drops any extra option equal, under default equality, to one already in the group,
        // so callers can pass overlapping lists.
        var parser = new GenericOptionsParser(AllSerializationOptions.Union(possibleExtraOptions ?? new IEngineOption[] { }).ToArray());
        var parseResult = parser.Parse(options);
        var modelFormat = parseResult.GetValue(ModelFormatOption);

        // ModelFormatOption has no default, so any value this conversion rejects ends in an
        // unhandled-exception assertion.
        if (SerializationOptions.TryConvertStringToObjectModelFormatOption(modelFormat, out var format))
        {
            return new SerializationOptions(format.Value);
        }
        else
        {
            throw RgcAssertions.UnhandledException(
                $"Unexpected option for {SensitiveString.KnownSafe(ModelFormatOption.Metadata.Key)}: {modelFormat}");
        }
    }

    public static ComparisonOptions ParseComparisonOptions(
        GenericOptions options,
        IEngineOption[]? possibleExtraOptions = null)
    {
        var parser = new GenericOptionsParser(AllComparisonOptions.Union(possibleExtraOptions ?? new IEngineOption[] { }).ToArray());

        var parseResult = parser.Parse(options);
        var filter = parseResult.GetValue(FilterFileOption);
        var sourceSchemaList = parseResult.GetValue(SourceSchemasOption);
        var targetSchemaList = parseResult.GetValue(TargetSchemasOption);

        // It is an error for exactly one of the two lists to be present. When both are absent, no
        // schema mapping is applied.
        if ((sourceSchemaList == null) != (targetSchemaList == null))
        {
            throw new RgcException(
                ErrorCode.InvalidSchemaMappings,
                SensitiveString.KnownSafe($"Source and target schemas must both be specified or both be omitted")
            );
        }

        SchemaMappings? schemaMappings = null;
        if (sourceSchemaList != null && targetSchemaList != null)
        {
            // The empty-name check runs before the length check, so ["a",""] against ["x"] reports
            // the empty-name error.
            if (sourceSchemaList.Any(string.IsNullOrEmpty) || targetSchemaList.Any(string.IsNullOrEmpty))
            {
                throw new RgcException(
                    ErrorCode.InvalidSchemaMappings,
                    SensitiveString.KnownSafe($"You must specify a non-empty string for each source and target schema")
                );
            }

            if (sourceSchemaList.Length != targetSchemaList.Length)
            {
                throw new RgcException(
                    ErrorCode.InvalidSchemaMappings,
                    SensitiveString.KnownSafe($"You must specify the same number of source and target schemas")
                );
            }

            // Pairs entries by position: sources ["a","b"] and targets ["x","y"] become (a,x) and
            // (b,y).
            schemaMappings = new SchemaMappings(sourceSchemaList
              .Zip(targetSchemaList, (s, t) => (s, t))
              .ToArray()
            );
        }


        // Any value other than "all" falls back to false, which matches the option's "off"
        // default.
        var ignoreNewlines = parseResult.GetValue(NewlineHandlingOption) switch
        {
            NewlineHandlingOption.Values.All => true,
            NewlineHandlingOption.Values.Off => false,
            _ => false
        };

        // Only "identical-only" turns rename detection on; every other value gives false.
        var detectRenames = parseResult.GetValue(DetectRenamesOption) switch
        {
            DetectRenamesOption.Values.Off => false,
            DetectRenamesOption.Values.IdenticalOnly => true,
            _ => false
        };


        var omitSchemaNames = parseResult.GetValue(OmitSchemaNamesOption);
        // Unordered row handling is not read from any option here and is always set to Ignore.
        var unorderedRowHandling = UnorderedRowHandling.Ignore;
        return new ComparisonOptions(
            filter,
            schemaMappings,
            omitSchemaNames,
            ignoreNewlines,
            detectRenames,
            unorderedRowHandling
        );
    }

    public static DeploymentOptions ParseDeploymentOptions(GenericDeploymentOptions deploymentOptions,
        IEngineOption[]? possibleExtraOptions = null)
    {
        var parser = new GenericOptionsParser(AllDeploymentOptions.Union(possibleExtraOptions ?? new IEngineOption[] { }).ToArray());
        var parseResult = parser.Parse(deploymentOptions);
        var includeCommentHeader = parseResult.GetValue(IncludeCommentHeaderOption);
        var omitSchemaNames= parseResult.GetValue(OmitSchemaNamesOption);

        // Starts from DeploymentOptions.Default and overrides only three fields.
        // SelectedDifferenceIds is copied from the input without going through the parser.
        return DeploymentOptions.Default with
        {
            SelectedDifferenceIds = deploymentOptions.SelectedDifferenceIds,
            IncludeCommentHeader = includeCommentHeader,
            OmitSchemaNames = omitSchemaNames,
        };
    }

    public static RunScriptOptions ParseRunScriptOptions(GenericOptions runScriptOptions)
    {
        // Unlike the other parse methods, this one takes no extra options, so the parser only
        // knows use-database.
        var parser = new GenericOptionsParser(AllRunScriptOptions);
        var parseResult = parser.Parse(runScriptOptions);
        return RunScriptOptions.Default with
        {
            DefaultDatabase = parseResult.GetValue(UseDatabaseOption),
        };
    }
}
