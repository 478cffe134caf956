/*
 * Lists how errors are handled while a tree runs, stored in JSON as EnumMember strings rather than
 * numbers.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace LorraLia.BehaviorTree;

[JsonConverter(typeof(StringEnumConverter))]
public enum BTExceptionHandlingStrategy
{
    /// <summary>
    /// Saved JSON holds these strings, so they must stay unchanged for old files to load.
    /// </summary>
    [EnumMember(Value = "IgnoreAndContinue")]
    [System.ComponentModel.Description("IgnoreAndContinue")]
    IgnoreAndContinue, 
    [EnumMember(Value = "StopOnFirstError")]
    [System.ComponentModel.Description("StopOnFirstError")]
    StopOnFirstError
}
