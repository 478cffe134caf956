/*
 * Window modes, stored in JSON as member names.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace LorraLia.Shared.Modularity;

[JsonConverter(typeof(StringEnumConverter))]
public enum LorraLiaWindowMode
{
    Normal = 0,
    SplashOnly = 1,
    Headless = 2,
}
