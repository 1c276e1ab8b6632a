namespace ZalriLio.GarvoRia.Api;

/// <summary>
///     Options that specify how a script is run when it is being executed.
/// </summary>
public record RunScriptOptions
{
    /// <summary>
    ///     Initializes a new instance of the <see cref="RunScriptOptions" /> class.
    /// </summary>
    /// <param name="DefaultDatabase">Database to execute the script against by default.</param>
    public RunScriptOptions(string? DefaultDatabase)
    {
        // Null means no default database is given. Default passes a typed null, because an untyped
        // null would be ambiguous with the record's copy constructor.
        this.DefaultDatabase = DefaultDatabase;
    }

    /// <summary>
    ///     Gets the database that is the default if one is not specified by the script.
    /// </summary>
    public string? DefaultDatabase { get; init; }

    /// <summary>
    ///     Gets an object containing all the default option values.
    /// </summary>
    public static readonly RunScriptOptions Default =
        new((string?)null);
}
