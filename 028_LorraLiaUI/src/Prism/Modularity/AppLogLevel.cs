/*
 * Log levels that Newtonsoft.Json writes as names, so a setting stores "Warn" rather than 1.
 */
using System.ComponentModel;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace LorraLia.UI.Prism.Modularity;

[JsonConverter(typeof(StringEnumConverter))]
public enum AppLogLevel
{
    [EnumMember(Value = "Default")]
    [Description("Default")]
    Default,
    [EnumMember(Value = "Warn")]
    [Description("Warn")]
    Warn,
    [EnumMember(Value = "Debug")]
    [Description("Debug")]
    Debug,
    /// <summary>
    /// Disabled is 65535, well above the 0 to 2 levels.
    /// </summary>
    [EnumMember(Value = "Disabled")]
    [Description("Disabled")]
    Disabled = ushort.MaxValue,
}
