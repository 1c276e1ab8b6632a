/*
 * Interprets environment variable values as boolean flags.
 */
using System;
using System.Linq;

namespace ZalriLio.GarvoRia.Api
{
    public static class EnvironmentVariableUtils
    {
        public static bool EnvVarIsTruthy(string envVarName) => EnvVarValueIsTruthy(Environment.GetEnvironmentVariable(envVarName));
        /// <summary>
        /// Unset, blank, or case-insensitively "0", "false" or "no" gives false; anything else,
        /// e.g. "1" or "Yes", gives true.
        /// </summary>
        internal static bool EnvVarValueIsTruthy(string? envVarValue) => !string.IsNullOrWhiteSpace(envVarValue) && !new[]
        {
            "0",
            "false",
            "no",
        }.Contains(envVarValue.ToLower());
    }
}
