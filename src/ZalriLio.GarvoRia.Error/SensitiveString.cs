/*
 * Pairs a redacted text with its full text, so a message is built once and can be shown either
 * way. SafeValue puts "***" in place of anything not known to be safe, while UnsafeValue keeps it.
 * The interpolation handler used by From splits a template as it goes: literals go to both sides,
 * nested SensitiveStrings merge side by side, and any other value is masked on the safe side.
 * ToString returns the safe side.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;

namespace ZalriLio.GarvoRia.Error;

public record SensitiveString(string SafeValue, string UnsafeValue)
{
    public static SensitiveString KnownSafe(string value)
    {
        return new SensitiveString(value, value);
    }
    
    public static SensitiveString KnownSafe(int value)
    {
        return KnownSafe(value.ToString());
    }
        
    /// <summary>
    /// A plain string passed where a SensitiveString is expected is treated as unsafe.
    /// </summary>
    public static implicit operator SensitiveString(string value) => Unsafe(value);

    public static SensitiveString Unsafe(string value)
    {
        return new SensitiveString("***", value);
    }

    public static SensitiveString SafeIfNull(string? value)
    {
        // A null has nothing to hide, so it becomes the literal "[null]" on both sides. Any other
        // text is masked.
        return value is null ? KnownSafe("[null]") : Unsafe(value);
    }
    
    public static SensitiveString From(SafeInterpolatedStringHandler handler)
    {
        return handler.GetResult();
    }

    public SensitiveString PrefixWith(string prefix)
    {
        return new(prefix + SafeValue, prefix + UnsafeValue);
    }
    
    public static SensitiveString Join(string separator, IEnumerable<SensitiveString> values)
    { 
        return new SensitiveString(
            string.Join(separator, values.Select(x => x.SafeValue)),
            string.Join(separator, values.Select(x => x.UnsafeValue)));
    }

    /// <summary>
    /// This replaces the record's generated ToString, which would otherwise print both properties,
    /// UnsafeValue included.
    /// </summary>
    public override string ToString()
    {
        return SafeValue;
    }
    
    [InterpolatedStringHandler]
    public readonly ref struct SafeInterpolatedStringHandler
    {
        private readonly StringBuilder _safeBuilder;
        private readonly StringBuilder _unsafeBuilder;

        public SafeInterpolatedStringHandler(int literalLength, int formattedCount)
        {
            _safeBuilder = new StringBuilder(literalLength);
            _unsafeBuilder = new StringBuilder(literalLength);
        }

        public void AppendLiteral(string s)
        {
            _safeBuilder.Append(s);
            _unsafeBuilder.Append(s);
        }

        public void AppendFormatted(SensitiveString t)
        {
            _safeBuilder.Append(t.SafeValue);
            _unsafeBuilder.Append(t.UnsafeValue);
        }

        /// <summary>
        /// This catches every hole that is not a SensitiveString, plain strings and numbers
        /// included. For example, $"row {5}" gives safe "row ***" and unsafe "row 5"; wrap a value
        /// with KnownSafe to show it on the safe side.
        /// </summary>
        public void AppendFormatted<T>(T t)
        {
            _safeBuilder.Append("***");
            _unsafeBuilder.Append(t);
        }

        internal SensitiveString GetResult()
        {
            return new SensitiveString(_safeBuilder.ToString(), _unsafeBuilder.ToString());
        }
    }
}

public static class SensitiveStringExtensions
{
    public static SensitiveString KnownSafe(this string value) => SensitiveString.KnownSafe(value);

    public static SensitiveString KnownSafe(this int value) => SensitiveString.KnownSafe(value);
}
