/*
 * Builds and throws exceptions for internal faults, with ErrorCode.Unhandled and a "BUG: " prefix
 * on both message forms.
 */
using System.Diagnostics.CodeAnalysis;
using ZalriLio.GarvoRia.Api.Error;

namespace ZalriLio.GarvoRia.Api
{
    public static class RgcAssertions
    {
        /// <summary>
        /// DoesNotReturnIf(true) lets nullable flow analysis treat code after a true condition as
        /// unreachable.
        /// </summary>
        public static void FailIf(
            [DoesNotReturnIf(true)] bool condition,
            SensitiveString message)
        {
            if (condition)
                throw UnhandledException(message);
        }

        [DoesNotReturn]
        public static void Fail(SensitiveString message)
        {
            throw UnhandledException(message);
        }

        /// <summary>
        /// Returned instead of thrown, so callers can write "throw" themselves where the compiler
        /// needs it.
        /// </summary>
        public static RgcException UnhandledException(SensitiveString message)
        {
            return new RgcException(
                ErrorCode.Unhandled,
                message.PrefixWith("BUG: "));
        }
    }
}
