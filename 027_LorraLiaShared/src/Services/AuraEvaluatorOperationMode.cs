/*
 * Whether all conditions or at least one must hold, serialized by member name, with display
 * descriptions.
 */
using System.ComponentModel;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace LorraLia.Shared.Services;

[JsonConverter(typeof(StringEnumConverter))]
public enum AuraEvaluatorOperationMode
{
    [Description("All conditions"), EnumMember(Value = nameof(All))]
    All,
    [Description("At least one condition"), EnumMember(Value = nameof(Any))]
    Any
}
