using Newtonsoft.Json;

namespace TordaLor.Modularity;

public sealed partial record BinaryResourceRef
{
    /// <summary>
    /// Display name of the resource (e.g. the file it was taken from); null when not given.
    /// </summary>
    public string Name { get; init; }

    /// <summary>
    /// Number of bytes held in Value; 0 while the reference is not materialized.
    /// </summary>
    [JsonIgnore]
    public int Length => Value?.Length ?? 0;
}
