/*
 * Ownership filter for window matching, written to and read from JSON as its EnumMember string
 * values.
 */
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Text.Json.Serialization;

namespace LorraLia.Shared.Services
{
    [JsonConverter(typeof(JsonStringEnumMemberConverter))]
    public enum WindowMatchOwnershipType
    {
        /// <summary>
        /// Any is zero, so it is the default when a field is left unset.
        /// </summary>
        [Description("Any")]
        [EnumMember(Value = "Any")]
        Any = 0,
        [Description("External")]
        [EnumMember(Value = "External")]
        External = 1
    }
}
