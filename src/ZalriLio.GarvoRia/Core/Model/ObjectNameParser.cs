/*
 * Splits a textual object name into its parts with one compiled regex. Quoted parts may contain
 * dots and doubled quotes, and the doubled quotes are turned back into single ones.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using ZalriLio.GarvoRia.Api;
using ZalriLio.GarvoRia.Api.Error;
using ZalriLio.GarvoRia.Api.Model;

namespace ZalriLio.GarvoRia.Core.Model
{
    public static class ObjectNameParser
    {
        /// <summary>
        /// Both alternatives capture into the same group name, so a single Captures collection
        /// later holds every part in order, whether bare or quoted.
        /// </summary>
        private static readonly string NamePart =
            @"
    (?: # wrap the entire name part regex in a noncapturing group to make sure that the | has the scope we expect

        # An object name part can be either:
        # 1. a string of characters with no quotes or dots
        (?<part>[^"".]+)

        # or
        |

        # 2. a series of characters surrounded with quote marks...
        ""(?<part>

            # ... where quote marks are escaped by being doubled
            # (note that this C# string also doubles the quotes, so we end up with four here)
            (?:[^""]|"""")*

        )""
    )";

        /// <summary>
        /// Anchored at both ends so that trailing text makes the whole match fail instead of being
        /// ignored.
        /// </summary>
        private static readonly Regex ObjectNameRegex = new(
            $@"
        ^ # match the beginning of the string
        # matches a name part ...
        {NamePart}

        # ...followed by zero or more dots and name parts
        (?:.{NamePart})*

        $ # and ensure we've hit the end of the string
        ",
            RegexOptions.Compiled |
            RegexOptions.IgnorePatternWhitespace);

        public static ObjectName Parse(string name)
        {
            // The regex needs at least one character, so the empty string is handled here and
            // gives a name with no parts instead of an error.
            if (name == "")
            {
                return new(Array.Empty<string>());
            }

            var m = ObjectNameRegex.Match(name);
            if (!m.Success)
            {
                throw new RgcException(ErrorCode.Assertion, SensitiveString.From($"Could not parse {name}"));
            }

            // For "a""b".c the captures are a""b and c, giving the parts a"b and c.
            return new(m.Groups["part"].Captures.Select(p => p.Value.Replace(@"""""", @"""")).ToArray());
        }
    }
}
