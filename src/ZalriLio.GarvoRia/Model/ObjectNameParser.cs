/*
 * Splits an object name string into its parts, accepting bare parts and quoted parts whose
 * embedded quotes are doubled.
 */
namespace ZalriLio.GarvoRia.Model;

using DomainTypes.Model;

using System.Linq;
using System.Text.RegularExpressions;

using ZalriLio.GarvoRia.Error;

public static class ObjectNameParser
{
    /// <summary>
    /// Both alternatives capture into the same named group, so Parse reads one capture list
    /// whichever form each part used.
    /// </summary>
    private static readonly string NamePart = @"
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

    private static readonly Regex ObjectNameRegex = new Regex(
        $@"
        ^ # match the beginning of the string
        # matches a name part ...
        {NamePart}

        # ...followed by zero or more dots and name parts
        (?:.{NamePart})*

        $ # and ensure we've hit the end of the string
        ",

        /* required for the whitespace and comments in the regex */
        RegexOptions.Compiled | RegexOptions.IgnorePatternWhitespace);

    public static ObjectName Parse(string name)
    {
        // Empty input yields a name with no parts without touching the regex, which needs at least
        // one character to match.
        if (name == string.Empty)
        {
            return new ObjectName(Array.Empty<string>());
        }

        Match match = ObjectNameRegex.Match(name);

        if (!match.Success)
        {
            throw new RgcException(ErrorCode.Unhandled, SensitiveString.From($"Could not parse {name}"));
        }

        // Every capture of the repeated "part" group is kept in order; for a."b""c" the captures
        // are a and b""c, which unescape to a and b"c.
        return new ObjectName(
            match.Groups["part"].Captures
                .Select(p => p.Value
                    .Replace(@"""""", @"""") // unescape doubled quotation marks
                ).ToArray());
    }
}
