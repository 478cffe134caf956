/*
 * Distribution policy values from Any to PackedOnly, serialized by name; Any is 0 and the default.
 */
using System.ComponentModel;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace LorraLia.Shared.Sharing;

[JsonConverter(typeof(StringEnumConverter))]
public enum PackDistributionPolicy
{
    [Description("Any"), EnumMember(Value = nameof(Any))]
    Any,
    [Description("Packed is preferred"), EnumMember(Value = nameof(PreferPacked))]
    PreferPacked,
    [Description("Packed only"), EnumMember(Value = nameof(PackedOnly))]
    PackedOnly
}
