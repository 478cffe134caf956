/*
 * Lists the ways a tree can be scheduled to run, stored in JSON as the EnumMember strings.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace LorraLia.BehaviorTree;

[JsonConverter(typeof(StringEnumConverter))]
public enum BTExecutionMode
{
    /// <summary>
    /// Disabled is the first member, so it has the value 0 and is the default for any field of this
    /// type left unset.
    /// </summary>
    [EnumMember(Value = "Disabled")]
    [System.ComponentModel.Description("Disabled")]
    Disabled,
    [EnumMember(Value = "Once")]
    [System.ComponentModel.Description("Once")]
    Once,
    [EnumMember(Value = "MultipleTimes")]
    [System.ComponentModel.Description("MultipleTimes")]
    MultipleTimes,
    [EnumMember(Value = "Periodic")]
    [System.ComponentModel.Description("Periodic")]
    Periodic
}
