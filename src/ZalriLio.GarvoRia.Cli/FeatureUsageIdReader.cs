/*
 * Returns a per-user identifier kept in a file under the application-data folder, creating that
 * file with a new GUID the first time it is needed.
 */
using System.Text;
using ZalriLio.GarvoRia.Telemetry;
using ZalriLio.GarvoRia.Reporting;

namespace ZalriLio.GarvoRia.Cli;

public sealed class FeatureUsageIdReader(IRgcLogger logger)
{
    public string? ReadOrGenerateSavedUserId()
    {
        var folder = Path.Join(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Zalrilio");
        var file = Path.Join(folder, "feature_usage_user");

        try
        {
            if (File.Exists(file))
            {
                // Trim drops surrounding whitespace, such as a trailing newline.
                return File.ReadAllText(file, Encoding.UTF8).Trim();
            }

            logger.LogSupportInfoForRg("Generating new feature usage id");

            var fileContent = Guid.NewGuid().ToString();
            Directory.CreateDirectory(folder);
            File.WriteAllText(file, fileContent, Encoding.UTF8);

            return fileContent;
        }
        catch (Exception e)
        {
            logger.LogSupportInfoForRg($"Error ensuring feature usage id: {e.Message}");
            // On any exception a fresh GUID is returned without being saved, so the id differs on
            // each run that fails this way.
            return Guid.NewGuid().ToString();
        }
    }
}
