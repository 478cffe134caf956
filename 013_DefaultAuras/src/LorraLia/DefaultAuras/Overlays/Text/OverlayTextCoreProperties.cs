/*
 * Overlay properties for a text aura: the text, font and outline colours and sizes, fit-to-size
 * and anchoring, plus the base overlay colour and visibility. Equals compares all of these and
 * Version. The hash leaves out background colour and visibility, so instances that are equal still
 * hash alike, while instances that differ only in those two fields collide.
 */
#nullable enable
using System;
using System.Windows.Media;
using DynamicData;
using LorraLia.Controls.Overlay.Models;
using LorraLia.Shared.Model;
using JetBrains.Annotations;
using Newtonsoft.Json;
using PropertyChanged;

namespace LorraLia.DefaultAuras.Overlays.Text;

[AddINotifyPropertyChangedInterface]
[PublicAPI]
public sealed record OverlayTextCoreProperties : AuraOverlayPropertiesBase, IEquatable<OverlayTextCoreProperties>
{
    public string Text { get; set; }
    
    public Color FontColor { get; set; }
    
    public double FontSize { get; set; }
    
    public double OutlineThickness { get; set; }
    
    public Color OutlineColor { get; set; }
    
    public bool SizeToFit { get; set; }
    
    public RegionAnchorType AnchorType { get; set; }
    
    public override int Version { get; set; } = 20221230;

    public override string ToString()
    {
        return $"{nameof(Text)}: {Text}, {nameof(FontColor)}: {FontColor}, {nameof(FontSize)}: {FontSize}, {nameof(OutlineThickness)}: {OutlineThickness}, {nameof(OutlineColor)}: {OutlineColor}, {nameof(SizeToFit)}: {SizeToFit}, {nameof(AnchorType)}: {AnchorType}";
    }

    public override int GetHashCode()
    {
        // Version is hashed as well, so otherwise identical instances from different schema
        // versions usually fall into different buckets.
        return HashCode.Combine(Text, FontColor, FontSize, OutlineThickness, OutlineColor, SizeToFit, AnchorType, Version);
    }

    public bool Equals(OverlayTextCoreProperties? other)
    {
        if (ReferenceEquals(null, other))
        {
            return false;
        }

        if (ReferenceEquals(this, other))
        {
            return true;
        }

        // Text uses ordinal string equality. The double fields use Equals, under which NaN equals
        // NaN, unlike the == operator.
        return Text == other.Text
               && FontColor.Equals(other.FontColor)
               && BackgroundColor.Equals(other.BackgroundColor)
               && FontSize.Equals(other.FontSize)
               && OutlineThickness.Equals(other.OutlineThickness)
               && OutlineColor.Equals(other.OutlineColor)
               && Visibility == other.Visibility
               && SizeToFit == other.SizeToFit
               && AnchorType == other.AnchorType
               && Version == other.Version;
    }
}
