/*
 * Pairs a redacted text with its full text so each stays usable. SafeValue is for general output
 * and UnsafeValue for places that may see raw data. PrefixWith and Join keep the pair together. An
 * interpolated string passed to From builds both texts at once.
 */
using System.Runtime.CompilerServices;
using System.Text;

namespace ZalriLio.GarvoRia.Api
{
    public record SensitiveString(string SafeValue, string UnsafeValue)
    {
        public static SensitiveString KnownSafe(string value) => new(value, value);
        public static SensitiveString KnownSafe(int value) => KnownSafe(value.ToString());
        /// <summary>
        /// Hides the whole value behind "***" in the redacted form.
        /// </summary>
        public static SensitiveString Unsafe(string value) => new("***", value);

        public static SensitiveString From(SafeInterpolatedStringHandler handler) => handler.GetResult();

        public SensitiveString PrefixWith(string prefix) => new(prefix + SafeValue, prefix + UnsafeValue);

        public static SensitiveString Join(string separator, IEnumerable<SensitiveString> values)
        {
            return new SensitiveString(
                string.Join(separator, values.Select(x => x.SafeValue)),
                string.Join(separator, values.Select(x => x.UnsafeValue)));
        }

        /// <summary>
        /// Default string conversion gives only the redacted text.
        /// </summary>
        public override string ToString() => SafeValue;

        [InterpolatedStringHandler]
        public readonly ref struct SafeInterpolatedStringHandler
        {
            private readonly StringBuilder _safeBuilder;
            private readonly StringBuilder _unsafeBuilder;

            /// <summary>
            /// literalLength is only a starting capacity hint; formattedCount is not used.
            /// </summary>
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
}
