using TordaLor.Modularity;

namespace LorraLia.UI.Sharing.Services;

/// <summary>
/// Where the share server is reached (ShareProvider); the share server stand-in listens at the default address.
/// </summary>
public sealed record ShareProviderConfig : IPoeEyeConfigVersioned
{
    public const string DefaultShareServerUri = "http://127.0.0.1:19096";

    public string ShareServerUri { get; set; } = DefaultShareServerUri;

    public int Version { get; set; }
}
