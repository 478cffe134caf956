/*
 * Lists the resize modes an image effect can use, each with a fixed JSON text and a human-readable
 * description for display.
 */
using System.ComponentModel;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace LorraLia.Graphics.ImageEffects;

/// <summary>
/// StringEnumConverter writes each member as its EnumMember text instead of a number, so changing a
/// Value stops earlier JSON from reading.
/// </summary>
[JsonConverter(typeof(StringEnumConverter))]
public enum ResizeImageMethod
{
    [EnumMember(Value = "Stretch")]
    [Description("Stretch")]
    Stretch,
    [EnumMember(Value = "Letterbox")]
    [Description("Letterbox - black edges")]
    Letterbox,
    [EnumMember(Value = "LetterboxWhite")]
    [Description("Letterbox - white edges")]
    LetterboxWhite,
    [EnumMember(Value = "Original")]
    [Description("Original size, centered")]
    Original,
    [EnumMember(Value = "Fit")]
    [Description("Fit")]
    Fit,
    [EnumMember(Value = "Fill")]
    [Description("Fill")]
    Fill
}
