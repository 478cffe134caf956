/*
 * Which versions a pack supports; AnyVersion, being 0, is the default value.
 */
using System.ComponentModel;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace LorraLia.Shared.Sharing;

[JsonConverter(typeof(StringEnumConverter))]
public enum PackCompatibilityType
{
    [Description("Supports any version"), EnumMember(Value = nameof(AnyVersion))]
    AnyVersion,
    [Description("Supports current version"), EnumMember(Value = nameof(CurrentVersion))]
    CurrentVersion
}
