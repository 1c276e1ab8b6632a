namespace ZalriLio.GarvoRia.Api;

/// <summary>
/// Ignore is value zero, so an unset field skips the model check.
/// </summary>
public enum ModelValidationWarningLevel
{
    /// <summary>
    /// Do not check model for warnings
    /// </summary>
    Ignore,
    /// <summary>
    /// Check and log warnings as output
    /// </summary>
    Log,
    /// <summary>
    /// Check and fail if any warnings are encountered
    /// </summary>
    Fail
}
