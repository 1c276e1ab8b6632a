/*
 * Creates JDBC proxy settings only when both paths are non-null and the flag value is truthy,
 * otherwise null.
 */
namespace ZalriLio.GarvoRia.Api
{
    public record JdbcProxySettings(string JavaHome, string ClassPath)
    {
        /// <summary>
        /// Empty path strings still pass the null checks.
        /// </summary>
        public static JdbcProxySettings? FromEnvironmentVariables(string classPath, string javaHome, string featureFlag) =>
            javaHome != null && classPath != null && EnvironmentVariableUtils.EnvVarValueIsTruthy(featureFlag) ? new(javaHome, classPath) : null;
    }
}
