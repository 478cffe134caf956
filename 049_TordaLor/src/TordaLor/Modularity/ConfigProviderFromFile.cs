using System.IO;

namespace TordaLor.Modularity;

/// <summary>
/// A configuration store backed by one file.
/// </summary>
public class ConfigProviderFromFile : IConfigProvider
{
    public ConfigProviderFromFile(string configFilePath)
    {
        ConfigFilePath = configFilePath;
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
}
