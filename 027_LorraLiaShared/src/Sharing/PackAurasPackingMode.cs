/*
 * How auras go into a pack, serialized by name; Embed is 0 and the default.
 */
using System.ComponentModel;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace LorraLia.Shared.Sharing;

[JsonConverter(typeof(StringEnumConverter))]
public enum PackAurasPackingMode
{
    [Description("Embed into archive"), EnumMember(Value = nameof(Embed))]
    Embed,
    [Description("Install on startup"), EnumMember(Value = nameof(InstallFile))]
    InstallFile
}
