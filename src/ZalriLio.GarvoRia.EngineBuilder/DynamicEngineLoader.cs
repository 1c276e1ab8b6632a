using System.Reflection;
using System.Runtime.Loader;
using ZalriLio.GarvoRia.CompareEngineApi.Engine;
using ZalriLio.GarvoRia.Error;
using ZalriLio.GarvoRia.Reporting;

namespace ZalriLio.GarvoRia.EngineBuilder;

internal static class DynamicEngineLoader
{
    private static bool IsRunningLocally()
    {
#if DEBUG
        return Environment.GetCommandLineArgs().Any(x => x.Contains("vstest.console.dll"));
#else
        return false;
#endif
    }

    internal static ICompareEngine LoadEngine(IRgcLogger logger, string productName, string productShorthand)
    {
        try
        {
            // Load the relevant plugin assembly.
            var pathToAssembly = FindPathToAssembly(productName, productShorthand);

            var loadContext = new PluginLoadContext(pathToAssembly);
            var loaded = loadContext.LoadFromAssemblyName(new AssemblyName($"GarvoRia.{productName}"));

            // Based on what we see in the plugin assembly, construct and return an object that can run an
            // GarvoRia.Engine.

            var matchingTypes = loaded.GetTypes().Where(x => x.IsAssignableTo(typeof(ICompareEngine))).ToArray();
            if (matchingTypes.Length != 1)
            {
                logger.LogSupportInfoForRg($"Types that were found in plugin assembly: {string.Join(", ", loaded.GetTypes().Select(t => t.FullName))}");
                throw RgcAssertions.UnhandledException(SensitiveString.KnownSafe($"Expected exactly one implementation of {nameof(ICompareEngine)} but found {matchingTypes.Length}"));
            }

            return (ICompareEngine)Activator.CreateInstance(matchingTypes.Single(), logger)!;
        }
        catch (Exception e)
        {
            throw RgcAssertions.UnhandledException(SensitiveString.From($"Failed to load {SensitiveString.KnownSafe(productName)} plugin. {e.Message}"));
        }
    }

    private static string FindPathToAssembly(string productName, string productShorthand)
    {
        if (IsRunningLocally())
        {
            return Path.Combine(
                FindRootOfRepo(),
                "src",
                "CompareEngineBuilder",
                "Plugins",
                productName,
                $"GarvoRia.{productName}",
                "bin",
                "Debug",
                "net9.0",
                $"GarvoRia.{productName}.dll");
        }

        // Each engine is copied into a folder named after the engine's shorthand.
        var locationOfAssembly = Path.GetDirectoryName(typeof(EngineBuilder).Assembly.Location)!;
        return Path.Combine(locationOfAssembly, productShorthand, $"GarvoRia.{productName}.dll");
    }

    private static string FindRootOfRepo()
    {
        var workingDirectory = Path.GetDirectoryName(typeof(EngineBuilder).Assembly.Location)!;

        while (workingDirectory != null)
        {
            var info = new DirectoryInfo(workingDirectory);
            if (info.LinkTarget != null)
            {
                // The directory may be a link onto a file share; continue from its target.
                workingDirectory = info.LinkTarget;
            }

            var containsSln = Directory.EnumerateFiles(workingDirectory).Any(x => Path.GetExtension(x) == ".sln");
            if (containsSln)
            {
                return workingDirectory;
            }

            workingDirectory = Path.GetDirectoryName(workingDirectory)!;
        }

        throw RgcAssertions.UnhandledException(SensitiveString.KnownSafe("Unable to locate root of repo"));
    }

    private class PluginLoadContext(string pathToPluginDll) : AssemblyLoadContext
    {
        private readonly AssemblyDependencyResolver _resolver = new(pathToPluginDll);

        protected override Assembly? Load(AssemblyName assemblyName)
        {
            string? assemblyPath = _resolver.ResolveAssemblyToPath(assemblyName);
            if (assemblyPath == null)
            {
                return null;
            }

            return LoadFromAssemblyPath(assemblyPath);
        }

        protected override IntPtr LoadUnmanagedDll(string unmanagedDllName)
        {
            string? libraryPath = _resolver.ResolveUnmanagedDllToPath(unmanagedDllName);
            if (libraryPath == null)
            {
                return IntPtr.Zero;
            }

            return LoadUnmanagedDllFromPath(libraryPath);
        }
    }
}
