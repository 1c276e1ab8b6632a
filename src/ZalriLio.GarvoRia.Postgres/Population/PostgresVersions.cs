namespace ZalriLio.GarvoRia.Postgres.Population;

/// <summary>
/// We only historically added support for versions after a user requested them, but have chosen to start adding them
/// sooner in line with other database engines.
/// </summary>
public static class PostgresVersions
{
    /// <summary>
    /// Versions use the server's numeric form: 90_426 is 9.4.26 and 140_004 is 14.4.
    /// </summary>
    public const int vEarliestSupported = 90_000;

    /// <summary>
    /// While this version isn't strictly supported, we need it for identifying that a user isn't compatible
    /// </summary>
    /// <remarks>
    /// It was decided that this was easier to tell a user what version is an earliest supported version, rather
    /// than point a non-specific warning/obscure SQL error.
    /// </remarks>
    public const int v9_4_26 = 90_426;

    /// <summary>
    /// Each MAX bound covers every minor release of that major, e.g. 109_999 spans all of 10.x.
    /// </summary>
    public const int v9_MAX = 99_999;
    public const int v10_MAX = 109_999;
    public const int v11_MAX = 119_999;
    public const int v12_MAX = 129_999;
    public const int v13_MAX = 139_999;

    public const int v14 = 140_000;
    public const int v14_MAX = 149_999;

    /// <summary>
    /// The highest version accepted; newer releases fall outside the supported range.
    /// </summary>
    public const int vLatestSupported = 140_004;
}
