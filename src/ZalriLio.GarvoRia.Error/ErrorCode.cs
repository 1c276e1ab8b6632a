/*
 * Lists every error category the program reports, each with a fixed integer value. Unhandled is
 * the zero value and so the enum's default; RgcAssertions and RgcException.New attach it to bugs
 * and to unfinished code paths.
 */
namespace ZalriLio.GarvoRia.Error;

/// <summary>
/// Official error codes for testing against.
/// These should never be renumbered or removed.
/// </summary>
public enum ErrorCode
{
    Unhandled = 0,
    BadCliArguments = 1,
    ConnectionToDatabaseFailed = 2,
    ObjectSelectionNotFound = 3,
    FailedToRunSql = 4,
    SqlPermissionsError = 5,
    DatabaseInternalError = 6,
    InvalidScriptsFolder = 7,
    InvalidModelFile = 8,
    InconsistentEngineTypes = 9,
    NotAJdbcUrl = 10,
    FailedToParseJdbcUrl = 11,
    InputFileNotFound = 12,
    MissingEngineOption = 13,
    InvalidEngineOption = 14,
    InvalidFilterFile = 15,
    UnsupportedDatabaseVersion = 16,
    UnsupportedDatabaseEngine = 17,
    UnsupportedDatabaseFeature = 18,
    InputTooNew = 19,
    InvalidSchemaMappings = 20,
    WontOverwriteFile = 21,
    UnorderedRowData = 22,
}
