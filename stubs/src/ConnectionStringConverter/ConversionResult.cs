// Stands in for the maker's outside library ZalriLio.ConnectionStringConverter (not served):
// only the members garvoria calls, written from its callers (EngineShared/ConnectionStrings,
// PostgresDatabaseAdapterFactory).
namespace ZalriLio.ConnectionStringConverter;

public enum ConversionErrorType
{
    InvalidFormat,
    InvalidValue,
    UnsupportedProperty
}

/// <summary>
/// One problem found while converting; Property and Value name what was being read.
/// </summary>
public record ConversionError(ConversionErrorType Type, string? Property, string? Value, string? Message = null);

/// <summary>
/// The converted value, or the errors that kept it from being made.
/// </summary>
public class ConversionResult<T> where T : class
{
    private readonly T? _result;

    public ConversionResult(T? result, IReadOnlyCollection<ConversionError> errors)
    {
        _result = result;
        Errors = errors;
    }

    public IReadOnlyCollection<ConversionError> Errors { get; }

    public static ConversionResult<T> Success(T result) => new(result, Array.Empty<ConversionError>());
    public static ConversionResult<T> Failure(IReadOnlyCollection<ConversionError> errors) => new(null, errors);

    /// <summary>
    /// Returns the result when there are no errors; otherwise throws what makeError builds from them.
    /// </summary>
    public T ResultOrThrow(Func<IReadOnlyCollection<ConversionError>, Exception> makeError)
    {
        if (Errors.Count > 0 || _result == null)
            throw makeError(Errors);
        return _result;
    }
}
