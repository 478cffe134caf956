/*
 * Immutable value describing one matched pixel: its BGR color, location and similarity percentage,
 * all required at initialization. Equality compares the three exactly, so similarities differing
 * in the last bit are unequal. The hash mixes the same three with the multiplier 397, so equal
 * values hash alike. ToString prints the similarity to three decimals.
 */
using System;
using Emgu.CV.Structure;

namespace LorraLia.Graphics.Services;

public readonly struct PixelColorSimilarityInfo : IEquatable<PixelColorSimilarityInfo>
{
    public required Bgr Color { get; init; }
    public required System.Drawing.Point Location { get; init; }
    public required double SimilarityPercentage { get; init; }
    
    public override string ToString()
    {
        return $"Match({nameof(Color)}: {Color}, {nameof(Location)}: {Location}, {nameof(SimilarityPercentage)}: {SimilarityPercentage:0.000})";
    }

    public static bool operator !=(PixelColorSimilarityInfo left, PixelColorSimilarityInfo right)
    {
        return !(left == right);
    }

    public static bool operator ==(PixelColorSimilarityInfo left, PixelColorSimilarityInfo right)
    {
        return left.Equals(right);
    }

    public override int GetHashCode()
    {
        unchecked
        {
            var hashCode = Color.GetHashCode();
            hashCode = (hashCode * 397) ^ Location.GetHashCode();
            hashCode = (hashCode * 397) ^ SimilarityPercentage.GetHashCode();
            return hashCode;
        }
    }

    public override bool Equals(object obj)
    {
        return obj is PixelColorSimilarityInfo other && Equals(other);
    }

    /// <summary>
    /// double.Equals treats two NaN similarities as equal, unlike the == operator on doubles.
    /// </summary>
    public bool Equals(PixelColorSimilarityInfo other)
    {
        return Color.Equals(other.Color) && Location.Equals(other.Location) && SimilarityPercentage.Equals(other.SimilarityPercentage);
    }
}
