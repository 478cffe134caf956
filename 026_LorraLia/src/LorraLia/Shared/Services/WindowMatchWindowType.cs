/*
 * Window kind filter for matching: any window, only child windows or only top-level windows,
 * stored in JSON by string name.
 */
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Text.Json.Serialization;

namespace LorraLia.Shared.Services
{
    [JsonConverter(typeof(JsonStringEnumMemberConverter))]
    public enum WindowMatchWindowType
    {
        /// <summary>
        /// Any is zero, so it is the default for an unassigned field.
        /// </summary>
        [Description("Any")]
        [EnumMember(Value = "Any")]
        Any = 0,
        [Description("Child")]
        [EnumMember(Value = "Child")]
        Child = 1,
        [Description("TopLevel")]
        [EnumMember(Value = "TopLevel")]
        TopLevel = 2
    }
}
