/*
 * Names the folders under an application-data directory where NuGet packages and their cache are
 * kept. Also holds the settings record passed to a resolver, whose two package source URLs have
 * defaults.
 */
using System.IO;

namespace LorraLia.Repl.Nuget;

public interface ICustomNuGetResolver : INuGetResolver
{
    public static string GetNugetDirectory(string roamingAppDataDirectory) => Path.Combine(roamingAppDataDirectory, "DisposableNugets");

    public static string GetNugetCacheDirectory(string roamingAppDataDirectory) => Path.Combine(roamingAppDataDirectory, "DisposableNugets", "NugetCache");
}

public sealed record NuGetResolverArgs
{
    public string NugetDataDirectory { get; init; }

    public string NugetCache { get; init; }

    public INuGetPackageBlacklist PackageBlacklist { get; init; }

    public string PrimaryPackageSource { get; init; } = "https://api.nuget.org/v3/index.json";

    public string PrimaryLorraLiaPackageSource { get; init; } = "https://nuget.pkg.github.com/example-owner/index.json";
}
