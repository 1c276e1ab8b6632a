/*
 * Declares the option objects shared across commands and turns repeated --option key=value
 * arguments into GenericOptions. The fields are static, so each option instance is shared by every
 * command that registers it.
 */
using System.CommandLine;
using System.CommandLine.Parsing;
using ZalriLio.GarvoRia.DomainTypes.Options;

namespace ZalriLio.GarvoRia.Cli;

public static class CommonOptions
{
    public static readonly Option EulaOption = new Option<bool>("--IAgreeToTheEula", "By using this option you consent to the Zalrilio EULA found at https://www.compare-tool.example/eula") { IsRequired = true };
    /// <summary>
    /// FromAmong restricts the value to "json"; when the option is omitted, the human format stays
    /// in place.
    /// </summary>
    public static readonly Option OutputFormatOption = new Option<string>(new[] { "--output", "-o" }, "Specifies how the CLI sends text to standard error and standard output").FromAmong("json");

    /// <summary>
    /// When enabled, debug logging in particular may print database contents or connection strings
    /// So the help text warns users to be careful about what they send around
    /// </summary>
    public static readonly Option DebugOption = new Option<bool>("--debug", "Write debug logs to standard error. IMPORTANT NOTE: using this option may cause sensitive information such as database contents or connection strings to be printed. Take care if persisting this output or sending it to support.");
    public static readonly Option Username = new Option<string>("--username", "The username to use when connecting to the database");
    public static readonly Option Password = new Option<string>("--password", "The password to use when connecting to the database");
    /// <summary>
    /// Username and Password must stay declared above this field: static fields initialize in
    /// textual order, so a field declared later would still be null when this help text is built.
    /// </summary>
    public static readonly Option CredentialsViaStdin = new Option<bool>("--credentials-via-stdin", $"Read credentials from stdin instead of --{Username.Name} and --{Password.Name}. Credentials must be in json format, e.g.: {CredentialsJsonExample}.");

    /// <summary>
    /// AllowMultipleArgumentsPerToken lets a single --objects take several IDs, e.g. "--objects a
    /// b".
    /// </summary>
    public static readonly Option Objects = new Option<string[]>("--objects", "List of difference IDs from the result of a compare command, representing the objects to deploy.")
    {
        AllowMultipleArgumentsPerToken = true
    };

    public static readonly Option ObjectsViaStdin =
        new Option<bool>("--objects-via-stdin", "Read selected object difference IDs from stdin instead of an argument passed to --objects. Objects must be in json format, e.g.: { \"objects\": [ \"objDiffId1\", \"objDiffId2\" ] }. ");

    public static readonly Option Option = new Option<string[]>("--option", "Database-specific options, in the format option=value. See get-metadata for a list of which options are supported for each database.")
    {
        AllowMultipleArgumentsPerToken = true
    };

    internal static string CredentialsJsonExample => "{ \"username\": \"Guest\", \"password\": \"pass123\" }";

    /// <summary>
    /// Splits each entry at its first '=' only, so "k=a=b" gives key "k" and value "a=b". An entry
    /// without '=' makes x[1] throw IndexOutOfRangeException, and a repeated key makes ToDictionary
    /// throw ArgumentException.
    /// </summary>
    public static GenericOptions ParseGenericOptions(string[] optionsFromCli)
    {
        var options = optionsFromCli
            .Select(x => x.Split("=", 2))
            .ToDictionary(x => x[0], x => x[1]);

        return new GenericOptions(options);
    }
}
