/*
 * Which keys a hotkey trigger responds to, serialized by StringEnumConverter as the EnumMember
 * strings.
 */
using System.ComponentModel;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace LorraLia.DefaultAuras.Triggers.HotkeyIsActive
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum HotkeySet
    {
        /// <summary>
        /// None does not mean no key, since its description reads "Selected". The other members
        /// widen matching to any keyboard key, any mouse button, or either.
        /// </summary>
        [EnumMember(Value = "None")]
        [Description("Selected")]
        None,

        [EnumMember(Value = "Keyboard")]
        [Description("Any Keyboard key")]
        Keyboard,

        [EnumMember(Value = "Mouse")]
        [Description("Any Mouse button")]
        Mouse,

        [EnumMember(Value = "Any")]
        [Description("Any Keyboard/Mouse key")]
        Any,
    }
}
