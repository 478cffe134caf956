/*
 * How a set of conditions is judged active, serialized by name, with Description text for display.
 */
using System.ComponentModel;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace LorraLia.Shared.Services;

[JsonConverter(typeof(StringEnumConverter))]
public enum AuraEvaluatorConditionType
{
    /// <summary>
    /// The Description strings are separate from the EnumMember names that JSON stores.
    /// </summary>
    [Description("All must be active"), EnumMember(Value = nameof(AllActive))]
    AllActive,
    [Description("At least one must be active"), EnumMember(Value = nameof(AnyActive))]
    AnyActive,
    [Description("All must be inactive"), EnumMember(Value = nameof(AllInactive))]
    AllInactive,
}
