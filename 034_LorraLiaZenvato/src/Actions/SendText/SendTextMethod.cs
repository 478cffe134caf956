/*
 * Lists the ways text can be sent: typing each character, or pasting from the clipboard with one
 * of two key combinations.
 */
using System.ComponentModel;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace LorraLia.Zenvato.Actions.SendText;

[JsonConverter(typeof(StringEnumConverter))]
public enum SendTextMethod
{
    [EnumMember(Value = "SendChars")]
    [Description("Send each character individually")]
    SendChars,

    /// <summary>
    /// Both paste methods use the clipboard and differ only in the keystroke sent.
    /// </summary>
    [EnumMember(Value = "ControlV")]
    [Description("Paste via Clipboard - send Control+V")]
    ControlV,

    [EnumMember(Value = "ShiftInsert")]
    [Description("Paste via Clipboard - send Shift+Insert")]
    ShiftInsert
}
