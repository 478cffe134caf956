using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json.Linq;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Modularity;

/// <summary>
/// A configuration store backed by one file: a JSON object holding one section a configuration type, keyed by
/// the type's full name, each written through the config serializer. A missing file is an empty store; a type
/// without a section reads as a new instance.
/// </summary>
public class ConfigProviderFromFile : IConfigProvider
{
    private static readonly IFluentLog Log = typeof(ConfigProviderFromFile).PrepareLogger();

    private readonly IConfigSerializer configSerializer;
    private readonly Dictionary<Type, IPoeEyeConfig> configsByType = new();
    private readonly object gate = new();
    private JObject sections;

    public ConfigProviderFromFile(string configFilePath)
    {
        ConfigFilePath = configFilePath;
    }

    public ConfigProviderFromFile(string configFilePath, IConfigSerializer configSerializer) : this(configFilePath)
    {
        this.configSerializer = configSerializer;
    }

    public string ConfigFilePath { get; }

    /// <summary>
    /// Writes the stored settings, as they are, to another file.
    /// </summary>
    public void SaveToFile(FileInfo destination)
    {
        destination.Directory?.Create();
        File.Copy(ConfigFilePath, destination.FullName, true);
    }

    public TConfig GetActualConfig<TConfig>() where TConfig : IPoeEyeConfig, new()
    {
        lock (gate)
        {
            if (configsByType.TryGetValue(typeof(TConfig), out var config))
            {
                return (TConfig) config;
            }

            var section = LoadSections()[typeof(TConfig).FullName!];
            var result = section == null ? new TConfig() : configSerializer.Deserialize<TConfig>(section.ToString());
            configsByType[typeof(TConfig)] = result;
            return result;
        }
    }

    public void Save<TConfig>(TConfig config) where TConfig : IPoeEyeConfig, new()
    {
        lock (gate)
        {
            var sections = LoadSections();
            sections[typeof(TConfig).FullName!] = JToken.Parse(configSerializer.Serialize(config));
            configsByType[typeof(TConfig)] = config;
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(ConfigFilePath))!);
            File.WriteAllText(ConfigFilePath, sections.ToString());
        }
    }

    private JObject LoadSections()
    {
        if (sections != null)
        {
            return sections;
        }

        try
        {
            sections = File.Exists(ConfigFilePath) ? JObject.Parse(File.ReadAllText(ConfigFilePath)) : new JObject();
        }
        catch (Exception e)
        {
            Log.Warn($"Failed to read config file {ConfigFilePath}, starting with an empty config", e);
            sections = new JObject();
        }

        return sections;
    }
}

/// <summary>
/// One configuration section of the file store (IConfigProvider&lt;TConfig&gt; over ConfigProviderFromFile).
/// </summary>
public sealed class ConfigProviderFromFile<TConfig> : IConfigProvider<TConfig> where TConfig : IPoeEyeConfig, new()
{
    private readonly ConfigProviderFromFile provider;

    public ConfigProviderFromFile(ConfigProviderFromFile provider)
    {
        this.provider = provider;
    }

    public TConfig ActualConfig => provider.GetActualConfig<TConfig>();

    public void Save(TConfig config)
    {
        provider.Save(config);
    }
}
