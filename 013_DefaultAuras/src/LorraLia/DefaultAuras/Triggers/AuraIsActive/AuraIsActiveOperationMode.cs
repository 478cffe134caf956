/*
 * Sets how an is-active trigger combines the states of its linked auras; it is written to JSON as
 * the strings "All" or "Any".
 */
#nullable enable
using System.ComponentModel;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace LorraLia.DefaultAuras.Triggers.AuraIsActive;

[JsonConverter(typeof(StringEnumConverter))]
public enum AuraIsActiveOperationMode
{
    [Description("All linked auras")]
    [EnumMember(Value = "All")]
    All,
    
    [EnumMember(Value = "Any")]
    [Description("At least one linked aura")]
    Any,
}
