/*
 * Icon choice for a pack, either keep the default or remove it; JSON uses member names.
 */
using System.ComponentModel;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace LorraLia.Shared.Sharing;

[JsonConverter(typeof(StringEnumConverter))]
public enum PackApplicationIconType
{
    [Description("Use default icon"), EnumMember(Value = nameof(UseDefault))]
    UseDefault,
    [Description("Remove icon"), EnumMember(Value = nameof(EmptyIcon))]
    EmptyIcon
}
