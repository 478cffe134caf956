/*
 * Names nine anchor points for a region: four corners, four sides and the center.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace LorraLia.Controls.Services.Regions;

/// <summary>
/// StringEnumConverter makes Json.NET write and read these values as names instead of numbers, and
/// each EnumMember sets the serialized name to the member's own name.
/// </summary>
[JsonConverter(typeof(StringEnumConverter))]
public enum RegionAnchorType
{
    [EnumMember(Value = nameof(TopLeft))]
    TopLeft,
    [EnumMember(Value = nameof(Top))]
    Top,
    [EnumMember(Value = nameof(TopRight))]
    TopRight,
    [EnumMember(Value = nameof(Right))]
    Right,
    [EnumMember(Value = nameof(BottomRight))]
    BottomRight,
    [EnumMember(Value = nameof(Bottom))]
    Bottom,
    [EnumMember(Value = nameof(BottomLeft))]
    BottomLeft,
    [EnumMember(Value = nameof(Left))]
    Left,
    [EnumMember(Value = nameof(Center))]
    Center,
}
