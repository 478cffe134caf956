/*
 * Anchor positions for a region, written to JSON by name.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace LorraLia.Shared.Model;

[JsonConverter(typeof(StringEnumConverter))]
public enum RegionAnchorType
{
    /// <summary>
    /// The eight border anchors run from 0 to 7 clockwise starting at TopLeft, so Right is 3;
    /// Center is 8 and None is -1, both outside that range.
    /// </summary>
    [EnumMember(Value = nameof(TopLeft))]
    TopLeft = 0b0000,
    [EnumMember(Value = nameof(Top))]
    Top = 0b0001,
    [EnumMember(Value = nameof(TopRight))]
    TopRight = 0b0010,
    [EnumMember(Value = nameof(Right))]
    Right = 0b0011,
    [EnumMember(Value = nameof(BottomRight))]
    BottomRight = 0b0100,
    [EnumMember(Value = nameof(Bottom))]
    Bottom = 0b0101,
    [EnumMember(Value = nameof(BottomLeft))]
    BottomLeft = 0b0110,
    [EnumMember(Value = nameof(Left))]
    Left = 0b0111,
    [EnumMember(Value = nameof(Center))]
    Center = 0b1000,
    [EnumMember(Value = nameof(None))]
    None = -1,
}
