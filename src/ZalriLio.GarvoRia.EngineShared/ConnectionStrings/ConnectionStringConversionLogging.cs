/*
 * Logs the conversion of a JDBC URL and credentials into a .NET connection string as support
 * information, redacting sensitive parts unless an environment variable opts out.
 */
using System;
using ZalriLio.GarvoRia.Error;
using ZalriLio.GarvoRia.Reporting;

namespace ZalriLio.GarvoRia.EngineShared.ConnectionStrings;

public static class ConnectionStringConversionLogging
{
    public static void LogConnectionStringConversion(this IRgcLogger logger, SensitiveString originalString, SensitiveString convertedString)
    {
        // Only the variable's presence counts, not its value.
        var doNotRedact = Environment.GetEnvironmentVariable("GARVORIA_DO_NOT_REDACT_PASSWORDS_IN_LOGS") != null;
        var message = SensitiveString.From($"Converted JDBC url [{originalString}] + credentials to .net connection string [{convertedString}]");
        logger.LogSupportInfoForRg(doNotRedact ? message.UnsafeValue : message.SafeValue);
    }
}
