/*
 * Pairs the model version a change introduces with the function applying it.
 */
namespace ZalriLio.GarvoRia.Model;

using DomainTypes.Model;

public record Migration(
    Version VersionOfChange,
    Func<Database, Database> Migrate);
