/*
 * Lists the protection levels a shared pack script can use; JSON stores them as strings, and each
 * level carries a human-readable description.
 */
using System.ComponentModel;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace LorraLia.Shared.Sharing;

[JsonConverter(typeof(StringEnumConverter))]
public enum PackScriptProtectionMode
{
    /// <summary>
    /// Each value comes from nameof, so renaming a member changes its JSON string.
    /// </summary>
    [EnumMember(Value = nameof(None))]
    [Description("Do not protect the script")]
    None,
    
    [EnumMember(Value = nameof(PerformanceFirst))]
    [Description("Protect the script with focus on Performance")]
    PerformanceFirst,
    
    [EnumMember(Value = nameof(SecurityFirst))]
    [Description("Protect the script with focus on Security")]
    SecurityFirst,
}
