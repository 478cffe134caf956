/*
 * Two ways linked auras can be run. StringEnumConverter writes each member as its EnumMember text
 * instead of a number.
 */
#nullable enable
using System.ComponentModel;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace LorraLia.DefaultAuras.Actions.ExecuteAura
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum ExecuteAuraStrategy
    {
        /// <summary>
        /// Changing an EnumMember value would stop previously saved JSON from reading back.
        /// </summary>
        [EnumMember(Value = "Ordered")]
        [Description("Execute actions 1-by-1 in order of addition")]
        Ordered,

        [EnumMember(Value = "Random")]
        [Description("Execute one random action out of all")]
        Random,
    }
}
