using System.Diagnostics.CodeAnalysis;
using ZalriLio.GarvoRia.DomainTypes.Options;
using ZalriLio.GarvoRia.Error;

namespace ZalriLio.GarvoRia.EngineShared.Options;

/// <summary>
/// Untyped option contract that lets the parser keep options of different value types in one
/// collection.
/// </summary>
public interface IEngineOption
{
    OptionMetadata Metadata { get; }

    bool TryParse(
        GenericOptions input,
        [NotNullWhen(true)] out object? result,
        [NotNullWhen(false)] out (ErrorCode errorCode, SensitiveString errorMessage)? error
    );
}

/// <summary>
/// Typed option contract: T is the type of the value TryParse produces, read back through
/// ParseResult.GetValue.
/// </summary>
public interface IEngineOption<T> : IEngineOption
{
}
