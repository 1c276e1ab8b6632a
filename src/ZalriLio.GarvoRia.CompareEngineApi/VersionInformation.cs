namespace ZalriLio.GarvoRia.CompareEngineApi
{
    /// <summary>
    /// Holds the version strings as given; nothing here parses or validates them.
    /// </summary>
    public record VersionInformation(string FullVersionText, string VersionNumber, string ProductName, string Copyright)
    {
    }
}
