/*
 * Overlay or window presentation, serialized by name.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace LorraLia.Shared.Overlays;

[JsonConverter(typeof(StringEnumConverter))]
public enum AuraOverlayWindowType
{
    /// <summary>
    /// Set to default, that is 0, so an unset value reads as Overlay.
    /// </summary>
    [EnumMember(Value = nameof(Overlay))]
    Overlay = default,
    [EnumMember(Value = nameof(Window))]
    Window,
}
