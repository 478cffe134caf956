/*
 * Source of the pack configuration; UseDefault is 0, so an unset field holds UseDefault.
 */
using System.ComponentModel;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace LorraLia.Shared.Sharing;

[JsonConverter(typeof(StringEnumConverter))]
public enum PackConfigurationType
{
    [Description("Use default configuration"), EnumMember(Value = nameof(UseDefault))]
    UseDefault,
    [Description("Copy local configuration"), EnumMember(Value = nameof(CopyLocal))]
    CopyLocal
}
