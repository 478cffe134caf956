namespace TordaLor.Modularity;

/// <summary>
/// Marker of a configuration object that is stored and loaded by the configuration services.
/// </summary>
public interface IPoeEyeConfig
{
}

/// <summary>
/// Object that carries the version of its stored shape.
/// </summary>
public interface IHasVersion
{
    int Version { get; set; }
}

/// <summary>
/// Configuration whose stored shape is versioned; Version must change with the shape.
/// </summary>
public interface IPoeEyeConfigVersioned : IPoeEyeConfig, IHasVersion
{
}

/// <summary>
/// Serializes configurations to text and back; the text keeps the type of the object, so
/// Deserialize without a type restores the original type.
/// </summary>
public interface IConfigSerializer
{
    string Serialize(object data);

    T Deserialize<T>(string serializedData);

    object Deserialize(string serializedData);

    bool CanSerialize(object data);
}
