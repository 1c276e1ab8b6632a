/*
 * Defines the program's single exception type. It carries an ErrorCode, a SensitiveString message
 * and optional key/value pairs stored in Exception.Data. The base Exception message, which
 * ToString and logs show, is fixed at construction. It is the unsafe text only when IsDebugBuild
 * is true and an NUnit assembly is loaded; otherwise it is the safe text.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ZalriLio.GarvoRia.Error;

public sealed class RgcException : Exception
{
    public RgcException(ErrorCode errorCode, SensitiveString sensitiveMessage, params KeyValuePair<string, SensitiveString>[] extraData)
        : base(MessageForExceptionToString(sensitiveMessage))
    {
        ErrorCode = errorCode;
        SensitiveMessage = sensitiveMessage;
        foreach (var kv in extraData)
        {
            // Data.Add throws ArgumentException on a repeated key, so each extraData key must be
            // distinct. The stored value is the SensitiveString itself, not its text.
            Data.Add(kv.Key, kv.Value);
        }
    }

    /// <summary>
    /// An unhandled-code exception with the given message.
    /// </summary>
    public static RgcException New(SensitiveString.SafeInterpolatedStringHandler message) =>
        new(ErrorCode.Unhandled, SensitiveString.From(message));

    public ErrorCode ErrorCode { get; }

    public SensitiveString SensitiveMessage { get; }
    
    private static string MessageForExceptionToString(SensitiveString sensitiveMessage)
    {
        if (!IsDebugBuild())
        {
            return sensitiveMessage.SafeValue;
        }

        if (AppDomain.CurrentDomain.GetAssemblies().Any(IsNUnit))
        {
            return sensitiveMessage.UnsafeValue;
        }

        return sensitiveMessage.SafeValue;
    }
    
    private static bool IsNUnit(System.Reflection.Assembly a)
    {
        return a.FullName?.StartsWith("nunit.framework", StringComparison.InvariantCultureIgnoreCase) ?? false;
    }

    private static bool IsDebugBuild()
    {
        return false;
    }
}
