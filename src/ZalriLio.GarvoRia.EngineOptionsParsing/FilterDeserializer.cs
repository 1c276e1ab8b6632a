/*
 * Turns filter-file JSON text into a Filter in three passes. First it checks the raw JSON document
 * for a supported version and for filterBy values it recognises. Then it deserializes the text
 * into a Filter without regard to case. Last it calls Validate on each post filter in turn. Each
 * rejection is thrown as an RgcException, which FilterFileOption turns into an error result, and
 * JSON comments are skipped in both parses.
 */
using System;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;
using ZalriLio.GarvoRia.Api;
using ZalriLio.GarvoRia.Error;

namespace ZalriLio.GarvoRia.EngineOptionsParsing;

public static class FilterDeserializer
{
    internal static Filter Deserialize(string filterText)
    {
        JsonElement rootElement = JsonDocument.Parse(filterText,
            new JsonDocumentOptions
            {
                CommentHandling = JsonCommentHandling.Skip
            }).RootElement;


        // This is the highest supported format version: a file declaring "1.1" or "1.0" passes,
        // while "1.2" or "2.0" is rejected as too new.
        Version currentVersion = new Version(1, 1);
        ValidateVersion(rootElement, currentVersion);
        ValidatePostFilters(rootElement);

        Filter? filter = JsonSerializer.Deserialize<Filter>(filterText,
            new JsonSerializerOptions
            {
                PropertyNameCaseInsensitive = true,
                Converters = { new JsonStringEnumConverter(JsonNamingPolicy.CamelCase, true) },
                ReadCommentHandling = JsonCommentHandling.Skip
            }
        );
        RgcAssertions.FailIf(filter == null, SensitiveString.KnownSafe("filter == null"));

        for (int i = 0; i < filter.PostFilters.Count(); i++)
        {
            // Each post filter gets its zero-based position in the list, and the first one that
            // returns a message aborts the whole load.
            SensitiveString? validationError = filter.PostFilters.ElementAt(i).Validate(i);
            if (validationError != null)
            {
                throw new RgcException(ErrorCode.InvalidFilterFile, validationError);
            }
        }

        return filter;
    }

    private static void ValidateVersion(JsonElement root, Version currentVersion)
    {
        // Property lookups on the raw document are case-sensitive, unlike the later
        // deserialization, so the key must be spelled exactly "version".
        if (!root.TryGetProperty("version", out JsonElement versionElement))
        {
            throw new RgcException(ErrorCode.InvalidFilterFile,
                SensitiveString.KnownSafe("Filter file missing version property"));
        }

        string versionString = versionElement.GetString();
        // Version.TryParse needs at least a major and a minor part, so "1" fails here while "1.0"
        // passes.
        if (!Version.TryParse(versionString, out Version version))
        {
            throw new RgcException(ErrorCode.InvalidFilterFile,
                $"Filter file version property has invalid value: \"{versionString}\"");
        }

        if (version > currentVersion)
        {
            throw new RgcException(ErrorCode.InvalidFilterFile,
                $"Filter file version \"{versionString}\" is unsupported -- please update Zalrilio Compare");
        }
    }

    private static void ValidatePostFilters(JsonElement root)
    {
        if (!root.TryGetProperty("postFilters", out JsonElement postFiltersElement))
        {
            throw new RgcException(ErrorCode.InvalidFilterFile,
                SensitiveString.KnownSafe("Filter file missing postFilters property"));
        }

        // EnumerateArray throws if postFilters is not a JSON array, and FilterFileOption reports
        // that as a parse failure. Entries without a filterBy property are not checked here.
        foreach (var postFilter in postFiltersElement.EnumerateArray())
        {
            if (postFilter.TryGetProperty("filterBy", out JsonElement filterByElement))
            {
                // Builds the accepted spellings by lowercasing only the first letter of each enum
                // name, so a name like "SomeCondition" becomes "someCondition". The Contains check
                // below is case-sensitive.
                var validFilterByTypes = Enum.GetNames(typeof(PostFilter.ConditionType))
                    .Select(x => x.Substring(0, 1).ToLower() + x.Substring(1, x.Length - 1));
                var filterByValue = filterByElement.GetString();
                if (!validFilterByTypes.Contains(filterByValue))
                {
                    var validValuesList = validFilterByTypes
                        .OrderBy(x => x)
                        .Select(x => $"\"{x}\"")
                        .Aggregate((a, b) => $"{a}, {b}");
                    throw new RgcException(ErrorCode.InvalidFilterFile,
                        $"Invalid filterBy value: \"{filterByValue}\". Valid values are: {SensitiveString.KnownSafe(validValuesList)}");
                }
            }
        }
    }
}
