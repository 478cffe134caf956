/*
 * Lists the keyboard layout modes; each is stored in JSON as its EnumMember string and carries a
 * readable Description label.
 */
using System.ComponentModel;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace LorraLia.Zenvato.Actions.SendText;

/// <summary>
/// The JSON value comes from EnumMember, so renaming a member alone leaves saved data readable.
/// </summary>
[JsonConverter(typeof(StringEnumConverter))]
public enum KeyboardLayoutMode
{
    [EnumMember(Value = "AutoDetect")]
    [Description("Auto-detect")]
    AutoDetect,

    [EnumMember(Value = "Current")]
    [Description("Use current")]
    Current,

    [EnumMember(Value = "Selected")]
    [Description("Switch to selected")]
    Selected,
}
