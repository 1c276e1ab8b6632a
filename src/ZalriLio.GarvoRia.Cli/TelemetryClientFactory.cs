/*
 * Builds and configures an Application Insights TelemetryClient. Developer mode, enabled by a
 * non-empty RGDOMAIN variable, selects the test endpoints instead of the production ones. The
 * client gets fresh GUIDs for role instance, node, session and operation. User, session and
 * parent-operation ids can be overridden by environment variables.
 */
using System;
using System.Reflection;
using Microsoft.ApplicationInsights;
using Microsoft.ApplicationInsights.Extensibility;
using Microsoft.ApplicationInsights.Extensibility.Implementation;

namespace ZalriLio.GarvoRia.Cli;

public sealed class TelemetryClientFactory
{
    /// <summary>
    /// This is re-evaluated on every read. IsDebugBuild returns false, so only a non-empty RGDOMAIN
    /// enables developer mode.
    /// </summary>
    private static bool DeveloperMode => IsDebugBuild() || !string.IsNullOrEmpty(Environment.GetEnvironmentVariable("RGDOMAIN"));
    
    public static TelemetryClient CreateClient(
        FeatureUsageIdReader featureUsageIdReader)
    {
        
        const string prod = "https://appinsights.telemetry-host.example/garvoria/v1";
        const string test = "https://appinsights-test.telemetry-host.example/garvoria/v1";

        var telemetryConfiguration = TelemetryConfiguration.CreateDefault();
        // One DeveloperMode choice picks the same endpoint for ingestion, live, profiler and
        // snapshot.
        telemetryConfiguration.ConnectionString = $@"InstrumentationKey=<INSTRUMENTATION_KEY>;IngestionEndpoint={(DeveloperMode ? test : prod)};LiveEndpoint={(DeveloperMode ? test : prod)};ProfilerEndpoint={(DeveloperMode ? test : prod)};SnapshotEndpoint={(DeveloperMode ? test : prod)};";
        telemetryConfiguration.TelemetryChannel.DeveloperMode = DeveloperMode;
        // Any non-blank value of ZALRILIO_DISABLE_TELEMETRY turns telemetry off. The client is
        // still built and configured either way.
        telemetryConfiguration.DisableTelemetry = !string.IsNullOrWhiteSpace(Environment.GetEnvironmentVariable("ZALRILIO_DISABLE_TELEMETRY"));

        var telemetryClient = new TelemetryClient(telemetryConfiguration)
        {
            Context =
            {
                Cloud =
                {
                    RoleName = "garvoria"
                },
                Component =
                {
                    Version = $"{Assembly.GetExecutingAssembly().GetName().Version}"
                }
            }
        };

        // RoleInstance and NodeName get new GUIDs each time a client is created.
        telemetryClient.Context.Cloud.RoleInstance = Guid.NewGuid().ToString();
        telemetryClient.Context.GetInternalContext().NodeName = Guid.NewGuid().ToString();
        
        // An RG_TELEMETRY_USER_ID value wins. Otherwise the reader supplies a saved id or
        // generates one.
        telemetryClient.Context.User.Id = GetId("RG_TELEMETRY_USER_ID", featureUsageIdReader.ReadOrGenerateSavedUserId);
        telemetryClient.Context.Session.Id = GetId("RG_TELEMETRY_SESSION_ID", () => Guid.NewGuid().ToString());
        // Without RG_TELEMETRY_OPERATION_ID, the parent id is an empty string. The operation id
        // itself is always a new GUID.
        telemetryClient.Context.Operation.ParentId = GetId("RG_TELEMETRY_OPERATION_ID");
        telemetryClient.Context.Operation.Id = Guid.NewGuid().ToString();

        return telemetryClient;
    }

    private static bool IsDebugBuild()
    {
        return false;
    }

    private static string GetId(string idName) => GetId(idName, () => string.Empty);

    /// <summary>
    /// An unset or empty variable falls back to the default, and defaultValueFunc is called only in
    /// that case.
    /// </summary>
    private static string GetId(string idName, Func<string> defaultValueFunc)
    {
        var id = Environment.GetEnvironmentVariable(idName);
        return string.IsNullOrEmpty(id) ? defaultValueFunc() : id;
    }
}
