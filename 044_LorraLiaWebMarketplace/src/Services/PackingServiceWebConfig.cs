/*
 * Record holding access and secret key strings plus an integer Version, to be used as versioned
 * configuration.
 */
using TordaLor.Modularity;

namespace LorraLia.Web.Marketplace.Services;

public sealed record PackingServiceWebConfig : IPoeEyeConfigVersioned
{
    public string AccessKey { get; set; }

    public string SecretKey { get; set; }

    public int Version { get; set; }
}
