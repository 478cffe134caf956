/*
 * Overlay properties for an image aura: raw image bytes plus the base overlay settings, with value
 * equality over the bytes, background colour, visibility and version.
 */
#nullable enable
using System;
using DynamicData;
using LorraLia.Controls.Overlay.Models;
using JetBrains.Annotations;
using Newtonsoft.Json;

namespace LorraLia.DefaultAuras.Overlays.Image;

[PublicAPI]
public sealed record OverlayImageCoreProperties : AuraOverlayPropertiesBase, IEquatable<OverlayImageCoreProperties>
{
    public byte[] ImageData { get; set; } = new byte[0];

    public override int Version { get; set; } = 20210814;

    public override string ToString()
    {
        // Prints only the byte count, so large images do not flood logs.
        return $"{nameof(ImageData)}: {ImageData.Length}, {nameof(BackgroundColor)}: {BackgroundColor}";
    }

    public override int GetHashCode()
    {
        // Hashes only the image bytes; instances equal under Equals have equal bytes, so they
        // still hash alike.
        return ImageData.CalculateIntegerHashCode();
    }

    public bool Equals(OverlayImageCoreProperties? other)
    {
        if (ReferenceEquals(null, other))
        {
            return false;
        }

        if (ReferenceEquals(this, other))
        {
            return true;
        }

        // Compares the byte arrays element by element, not by reference, so two separately loaded
        // copies of one image count as equal.
        return ImageData.GetAsSpan().SequenceEqual(other.ImageData.GetAsSpan())
               && BackgroundColor == other.BackgroundColor
               && Visibility == other.Visibility
               && Version == other.Version;
    }
}
