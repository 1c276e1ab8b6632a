/*
 * Reports to the engine which top-level object types and command options the Postgres back end
 * supports.
 */
using System.Diagnostics.CodeAnalysis;
using ZalriLio.GarvoRia.Api;
using ZalriLio.GarvoRia.DbSpecificInterfaces;
using ZalriLio.GarvoRia.DomainTypes.Options;
using static ZalriLio.GarvoRia.EngineOptionsParsing.OptionsParsing;

namespace ZalriLio.GarvoRia.Postgres.Model;

[SuppressMessage("ReSharper", "InconsistentNaming")]
public class PostgresMetadataProvider : IDbMetadataProvider
{
    public ObjectTypeDescriptor[] GetTopLevelObjectTypes() => PostgresObjectTypes.AllTopLevel;
    

    /// <summary>
    /// Fills four option groups in positional order. The second and third groups list options; the
    /// first and last are empty.
    /// </summary>
    public OptionsPerCommand GetSupportedOptions() => new(
        Array.Empty<OptionMetadata>(),
        [
            FilterFileOption.Metadata,
            NewlineHandlingOption.Metadata,
            DetectRenamesOption.Metadata
        ],
        [
            IncludeCommentHeaderOption.Metadata,
            ModelFormatOption.Metadata
        ],
        Array.Empty<OptionMetadata>()
    );
}
