/*
 * Describes one option and parses it from generic options; on success result is non-null, on
 * failure error is.
 */
using ZalriLio.GarvoRia.Api.Error;
using System.Diagnostics.CodeAnalysis;

namespace ZalriLio.GarvoRia.Api.Options;

public interface IOptionDescriptor
{
    OptionMetadata Metadata { get; }

    bool TryParse(GenericOptions input, [NotNullWhen(true)] out object? result, [NotNullWhen(false)] out (ErrorCode, SensitiveString)? error);
}
