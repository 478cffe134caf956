/*
 * Selects which dimensions of a node resize automatically, written to JSON through the EnumMember
 * strings.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace LorraLia.BehaviorTree.Nodes;

[JsonConverter(typeof(StringEnumConverter))]
public enum BTAutoSizeMode
{
    /// <summary>
    /// None is the first member, value 0, so automatic sizing is off by default.
    /// </summary>
    [EnumMember(Value = "None")]
    [System.ComponentModel.Description("None")]
    None,
    [EnumMember(Value = "Width")] 
    [System.ComponentModel.Description("Width")]
    Width,
    [EnumMember(Value = "Height")]
    [System.ComponentModel.Description("Height")]
    Height,
    [EnumMember(Value = "WidthAndHeight")]
    [System.ComponentModel.Description("WidthAndHeight")]
    WidthAndHeight
}
