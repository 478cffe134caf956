using System;
using Newtonsoft.Json.Linq;

namespace TordaLor.Modularity;

/// <summary>
/// Stored form of a configuration of a type that may not be loaded: the type's name and
/// assembly, the version, the raw value and, once the type is known, the deserialized Value.
/// </summary>
public sealed record PoeConfigMetadata<T> where T : IPoeEyeConfig
{
    public PoeConfigMetadata()
    {
    }

    public PoeConfigMetadata(T value)
    {
        Value = value;
        if (value != null)
        {
            var type = value.GetType();
            TypeName = type.FullName;
            AssemblyName = type.Assembly.GetName().Name;
            Version = value is IHasVersion hasVersion ? hasVersion.Version : null;
        }
    }

    public string AssemblyName { get; init; }

    public string TypeName { get; init; }

    public int? Version { get; init; }

    public JToken ConfigValue { get; init; }

    public T Value { get; init; }
}

public static class PoeConfigMetadata
{
    /// <summary>
    /// Metadata whose type could not be resolved: there is stored data but no Value.
    /// </summary>
    public static bool IsUnknown<T>(PoeConfigMetadata<T> metadata) where T : IPoeEyeConfig
    {
        return metadata != null && metadata.Value == null;
    }

    /// <summary>
    /// Metadata that holds a resolved Value.
    /// </summary>
    public static bool IsUsed<T>(PoeConfigMetadata<T> metadata) where T : IPoeEyeConfig
    {
        return metadata != null && metadata.Value != null;
    }
}

/// <summary>
/// Marks a type as stored through PoeConfigMetadata.
/// </summary>
[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct, Inherited = false)]
public sealed class PoeConfigMetadataAttribute : Attribute
{
}
