using System.Collections.Generic;

namespace TordaLor.Modularity;

/// <summary>
/// Store of the application configuration.
/// </summary>
public interface IConfigProvider
{
}

/// <summary>
/// Access to one configuration section: the current value and saving a new one.
/// </summary>
public interface IConfigProvider<TConfig> where TConfig : IPoeEyeConfig, new()
{
    TConfig ActualConfig { get; }

    void Save(TConfig config);
}

/// <summary>
/// Replacement applied to stored configuration metadata while it is loaded: either a text
/// (e.g. a placeholder) replaced by another text, or a stored type name (for a key, "*" for any)
/// mapped to a type that now stands for it.
/// </summary>
public sealed record MetadataReplacement
{
    public MetadataReplacement(string source, string replacement)
    {
        Source = source;
        Replacement = replacement;
    }

    public MetadataReplacement(string source, System.Type targetType, string key = null)
    {
        Source = source;
        TargetType = targetType;
        Key = key;
    }

    public string Source { get; }

    public string Replacement { get; }

    public System.Type TargetType { get; }

    public string Key { get; }
}

/// <summary>
/// Supplies the metadata replacements of a module.
/// </summary>
public interface IPoeConfigMetadataReplacementProvider
{
    IEnumerable<MetadataReplacement> Replacements { get; }
}
