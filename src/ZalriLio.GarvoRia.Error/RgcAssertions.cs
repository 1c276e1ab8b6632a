/*
 * Raises internal-bug failures. Each helper builds an RgcException with ErrorCode.Unhandled. Every
 * message except the not-implemented one gets a "BUG: " prefix on both its safe text and its
 * unsafe text.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace ZalriLio.GarvoRia.Error;

public static class RgcAssertions
{
    public static void FailIf([DoesNotReturnIf(true)] bool condition, SensitiveString message)
    {
        if (condition)
        {
            throw UnhandledException(message);
        }
    }

    /// <summary>
    /// The factory is called only when the condition is true, so a costly message is never built on
    /// the passing path. DoesNotReturnIf(true) tells the compiler's flow analysis that code after a
    /// true condition is unreachable.
    /// </summary>
    public static void FailIf([DoesNotReturnIf(true)] bool condition, Func<SensitiveString> message)
    {
        if (condition)
        {
            throw UnhandledException(message());
        }
    }

    /// <summary>
    /// Throws an exception which indicates a bug in rgcli.
    /// </summary>
    [DoesNotReturn]
    public static void Fail(SensitiveString message)
    {
        throw UnhandledException(message);
    }

    public static RgcException UnhandledException(SensitiveString message)
    {
        return new(ErrorCode.Unhandled, message.PrefixWith("BUG: "));
    }
    
    public static RgcException NotImplemented()
    {
        return new(ErrorCode.Unhandled, SensitiveString.From($"TODO: not yet implemented"));
    }
}
