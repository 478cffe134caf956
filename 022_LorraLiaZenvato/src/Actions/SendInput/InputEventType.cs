/*
 * Lists three keyboard event kinds that JSON carries as EnumMember strings, each also tagged with
 * a shorter Description label.
 */
using System.ComponentModel;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace LorraLia.Zenvato.Actions.SendInput;

/// <summary>
/// StringEnumConverter writes and reads the EnumMember strings instead of numeric values.
/// </summary>
[JsonConverter(typeof(StringEnumConverter))]
public enum InputEventType
{
    [EnumMember(Value = @"KeyPress")]
    [Description("Press")]
    KeyPress,
    [EnumMember(Value = @"KeyDown")]
    [Description("Down")]
    KeyDown,
    [EnumMember(Value = @"KeyUp")]
    [Description("Up")]
    KeyUp
}
