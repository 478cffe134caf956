/*
 * Safe-mode strategy written by Newtonsoft.Json as the names Ask, Never or Always; Ask equals
 * zero, so it is the default value.
 */
using System.ComponentModel;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace LorraLia.UI.Prism.Modularity;

[JsonConverter(typeof(StringEnumConverter))]
public enum SafeModeStrategyType
{
    [EnumMember(Value = "Ask")]
    [Description("Ask")]
    Ask,
    [EnumMember(Value = "Never")]
    [Description("Never")]
    Never,
    [EnumMember(Value = "Always")]
    [Description("Always")]
    Always
}
