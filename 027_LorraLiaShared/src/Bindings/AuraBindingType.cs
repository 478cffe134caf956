/*
 * Kinds of aura binding, written to JSON as strings.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace LorraLia.Shared.Bindings;

[JsonConverter(typeof(StringEnumConverter))]
public enum AuraBindingType
{
    /// <summary>
    /// The EnumMember values fix the JSON text, so a member can be renamed without breaking stored
    /// files as long as its value string stays.
    /// </summary>
    [EnumMember(Value = "PropertyToProperty")] PropertyToProperty,
    [EnumMember(Value = "VariableToProperty")] VariableToProperty,
    [EnumMember(Value = "DefaultVariableToProperty")] DefaultVariableToProperty,
}
