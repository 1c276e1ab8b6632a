/*
 * Categories of failure the tool reports; Unhandled has value 0, so an uninitialised ErrorCode
 * reads as Unhandled.
 */
namespace ZalriLio.GarvoRia.Api.Error;

public enum ErrorCode
{
    Unhandled,
    BadCliArguments,
    ConnectionToDatabaseFailed,
    ObjectSelectionNotFound,
    FailedToRunSql,
    InvalidScriptsFolder,
    InconsistentEngineTypes,
    NotAJdbcUrl,
    FailedToParseJdbcUrl,
    InputFileNotFound,
    MissingEngineOption,
    InvalidEngineOption,
    InvalidFilterFile,
    UnsupportedDatabaseVersion,
    UnsupportedDatabaseEngine,
    InputTooNew,
}
