/*
 * Hashes an object's type and names with SHA-1 into a stable 27-character identifier.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace ZalriLio.GarvoRia.EngineShared.Comparison;

public static class DifferenceIdChooser
{
    public static string GenerateId(string sourceName, string targetName, string objectType)
    {
        // Sorting the non-null names makes swapping source and target yield the same id.
        var key = new[] { sourceName, targetName }.Where(x => x != null).OrderBy(x => x).Prepend(objectType).SelectMany(x => Encoding.UTF8.GetBytes(x)).ToArray();
        var hashData = SHA1.HashData(key);

        return Convert.ToBase64String(hashData)
            .TrimEnd('=')
            .Replace('+', '.')
            .Replace('/', '_');
    }
}
