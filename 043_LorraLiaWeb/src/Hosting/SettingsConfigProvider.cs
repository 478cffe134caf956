using Microsoft.Extensions.Configuration;
using TordaLor.Modularity;

namespace LorraLia.Web.Hosting;

/// <summary>
/// A configuration section of the web program read from its settings (appsettings.json, environment,
/// command line) under the config type's name, e.g. "S3StorageConfig". The settings file is not written:
/// a saved config is the actual one until the program stops.
/// </summary>
public sealed class SettingsConfigProvider<TConfig> : IConfigProvider<TConfig> where TConfig : IPoeEyeConfig, new()
{
    public SettingsConfigProvider(IConfiguration configuration)
    {
        ActualConfig = configuration.GetSection(typeof(TConfig).Name).Get<TConfig>() ?? new TConfig();
    }

    public TConfig ActualConfig { get; private set; }

    public void Save(TConfig config)
    {
        ActualConfig = config;
    }
}
