/*
 * Keeps the text an overlay draws and how it is styled: fill and outline color, font size, outline
 * thickness, fit-to-size flag and anchor, plus a schema version that starts at 2. Equals and
 * GetHashCode compare every one of these members. ToString prints only the text, fill color, size
 * and anchor between bracketed version markers.
 */
using System;
using System.Text;
using LorraLia.Shared.Model;
using LorraLia.Shared.Overlays;
using TordaLor.Native;
using SixLabors.ImageSharp;

namespace LorraLia.DefaultAuras.Overlays.Text
{
    public sealed record OverlayTextCoreProperties : AuraOverlayPropertiesBase, IEquatable<OverlayTextCoreProperties>
    {
        public string Text { get; set; }

        public Color FontColor { get; set; } = Color.Red;

        public double FontSize { get; set; } = 16;

        public double OutlineThickness { get; set; } = 0;

        public Color OutlineColor { get; set; } = Color.Black;

        public bool SizeToFit { get; set; }

        public RegionAnchorType AnchorType { get; set; } = RegionAnchorType.Center;

        public override int Version { get; set; } = 2;

        public override string ToString()
        {
            return new StringBuilder()
                .AppendLine($"[OverlayTextCoreProperties v{Version}]")
                .AppendLine($"Text: {Text}")
                .AppendLine($"Color: {FontColor}")
                .AppendLine($"FontSize: {FontSize:F3}")
                .AppendLine($"AnchorType: {AnchorType}")
                .AppendLine($"[/OverlayTextCoreProperties v{Version}]")
                .ToString();
        }

        public override int GetHashCode()
        {
            unchecked
            {
                var hashCode = (Text != null ? Text.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ FontColor.GetHashCode();
                // Doubles hash and compare through double.Equals, so 16 and 16.0000001 differ and
                // two NaN sizes count as equal.
                hashCode = (hashCode * 397) ^ FontSize.GetHashCode();
                hashCode = (hashCode * 397) ^ OutlineThickness.GetHashCode();
                hashCode = (hashCode * 397) ^ OutlineColor.GetHashCode();
                hashCode = (hashCode * 397) ^ SizeToFit.GetHashCode();
                hashCode = (hashCode * 397) ^ AnchorType.GetHashCode();
                hashCode = (hashCode * 397) ^ Version;
                return hashCode;
            }
        }

        public bool Equals(OverlayTextCoreProperties other)
        {
            if (ReferenceEquals(null, other)) return false;
            if (ReferenceEquals(this, other)) return true;
            // Text is compared ordinally and case-sensitively, and a null Text equals only another
            // null.
            return string.Equals(Text, other.Text) && FontColor.Equals(other.FontColor) && FontSize.Equals(other.FontSize) && OutlineThickness.Equals(other.OutlineThickness) && OutlineColor.Equals(other.OutlineColor) && SizeToFit.Equals(other.SizeToFit) && AnchorType == other.AnchorType && Version == other.Version;
        }
    }
}
