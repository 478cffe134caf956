/*
 * Read-only item description that keeps the raw JSON token it was built from, exposing fixed
 * fields with no setters.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LorraLia.UI.Core.Models;

public record EyeItemPropertiesSlim(JToken Token) : IEyeItemProperties
{
    [JsonIgnore]
    public string FullPath { get; }
    /// <summary>
    /// Keeps the constructor's token reachable under a get-only property.
    /// </summary>
    public JToken Token { get; } = Token;

    public string TypeName { get; }

    public string Name { get; }

    public string Id { get; }

    public int Version { get; }

    public string Path { get; }
}
