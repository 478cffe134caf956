/*
 * Lists the two audio sources a volume level trigger can read: a device id or a process.
 */
using System.ComponentModel;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace LorraLia.AdvancedAuras.Triggers.VolumeLevel;

/// <summary>
/// With StringEnumConverter, Json.NET stores these values as strings such as "Process" instead of 0
/// and 1.
/// </summary>
[JsonConverter(typeof(StringEnumConverter))]
public enum AudioSourceType
{
    [EnumMember(Value = "DeviceId")]
    [Description("DeviceId")]
    DeviceId,
    [EnumMember(Value = "Process")]
    [Description("Process")]
    Process
}
