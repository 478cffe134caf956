/*
 * Tells a full behavior tree apart from a macro, written to JSON through the EnumMember strings.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace LorraLia.BehaviorTree;

[JsonConverter(typeof(StringEnumConverter))]
public enum BTKind
{
    /// <summary>
    /// BehaviorTree is the first member, value 0, so it is the default kind.
    /// </summary>
    [EnumMember(Value = "BehaviorTree")]
    [System.ComponentModel.Description("BehaviorTree")]
    BehaviorTree,
    [EnumMember(Value = "Macro")]
    [System.ComponentModel.Description("Macro")]
    Macro
}
