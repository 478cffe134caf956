/*
 * Holds the image reference and schema version for an image overlay, with value equality and a
 * hash built from just those two members, and a bracketed multi-line text form for display or
 * logs.
 */
using System;
using System.Text;
using LorraLia.Shared.Overlays;
using TordaLor.Modularity;

namespace LorraLia.DefaultAuras.Overlays.Image
{
    public sealed record OverlayImageCoreProperties : AuraOverlayPropertiesBase, IEquatable<OverlayImageCoreProperties>
    {
        public BinaryResourceRef ImageData { get; set; }

        public override int Version { get; set; } = 1;

        public override string ToString()
        {
            return new StringBuilder()
                .AppendLine($"[OverlayImageCoreProperties v{Version}]")
                .AppendLine($"Image: {ImageData}")
                .AppendLine($"[/OverlayImageCoreProperties v{Version}]")
                .ToString();
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // A missing image contributes 0, so a null ImageData with Version 1 hashes to (0 *
                // 397) ^ 1 = 1.
                var hashCode = (ImageData != null ? ImageData.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ Version;
                return hashCode;
            }
        }

        public bool Equals(OverlayImageCoreProperties other)
        {
            if (ReferenceEquals(null, other)) return false;
            if (ReferenceEquals(this, other)) return true;
            return Equals(ImageData, other.ImageData) && Version == other.Version;
        }
    }
}
