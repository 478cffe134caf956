/*
 * Readiness modes, serialized by member name since no EnumMember values are given.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace LorraLia.Shared.Modularity;

[JsonConverter(typeof(StringEnumConverter))]
public enum LorraLiaReadinessMode
{
    App = 0,
    Script = 1,
    ApplicationAndScript = 2,
}
