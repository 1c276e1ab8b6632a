/*
 * Creates a uniquely named directory under the system temp path and removes it, with all its
 * contents, on disposal.
 */
using ZalriLio.GarvoRia.Reporting;
using ZalriLio.GarvoRia.Error;

namespace ZalriLio.GarvoRia.Cli.FileSupport;

public class TempFolder : IDisposable
{
    private readonly IRgcLogger _logger;

    private TempFolder(IRgcLogger logger, string path)
    {
        _logger = logger;
        Path = path;
    }

    public string Path { get; }

    public void Dispose()
    {
        try
        {
            Directory.Delete(Path, true);
        }
        catch (Exception e)
        {
            // Cleanup failures are only logged, so a failed delete does not propagate out of
            // Dispose.
            _logger.LogSupportInfoForRg($"Failed to clean up temporary directory {Path}: {e}");
        }
    }

    public static TempFolder Create(IRgcLogger logger)
    {
        var root = System.IO.Path.GetTempPath();
        // A GUID in "N" format, 32 hex digits without hyphens, keeps concurrent instances apart.
        var path = System.IO.Path.Combine(root, "Zalrilio", "GarvoRia", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(path);

        return new TempFolder(logger, path);
    }
}
