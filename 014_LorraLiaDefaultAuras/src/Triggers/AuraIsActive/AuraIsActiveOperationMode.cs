/*
 * Older mode choosing whether all linked auras or at least one must be active. It is marked
 * Obsolete in favor of AuraEvaluatorOperationMode.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace LorraLia.DefaultAuras.Triggers.AuraIsActive
{
    [JsonConverter(typeof(StringEnumConverter))]
    [Obsolete("Replaced with AuraEvaluatorOperationMode")]
    public enum AuraIsActiveOperationMode
    {
        /// <summary>
        /// Serialized by StringEnumConverter as the EnumMember strings "All" and "Any".
        /// </summary>
        [EnumMember(Value = "All")]
        [Description("All linked auras")]
        All,

        [EnumMember(Value = "Any")]
        [Description("At least one linked aura")]
        Any,
    }
}
