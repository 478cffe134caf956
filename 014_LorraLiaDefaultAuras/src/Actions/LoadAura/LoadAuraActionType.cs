/*
 * Three load actions, serialized by StringEnumConverter as their EnumMember strings.
 */
using System.ComponentModel;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace LorraLia.DefaultAuras.Actions.LoadAura
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum LoadAuraActionType
    {
        /// <summary>
        /// Saved settings store these strings, so changing one breaks reading older JSON.
        /// </summary>
        [EnumMember(Value = "Load")]
        [Description("Load aura")]
        Load,

        [EnumMember(Value = "Unload")]
        [Description("Unload aura")]
        Unload,

        [EnumMember(Value = "Toggle")]
        [Description("Toggle aura")]
        Toggle,
    }
}
