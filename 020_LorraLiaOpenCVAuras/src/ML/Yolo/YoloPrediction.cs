/*
 * Immutable value for one detection. Score and Rectangle are required in object initializers,
 * while Label, ClassIdx, SampleIdx and an optional Mask may be left unset. Equality, the operators
 * and hashing all cover the same six members, so equal predictions always hash alike.
 */
using System;
using System.Drawing;

namespace LorraLia.OpenCVAuras.ML.Yolo;

public readonly struct YoloPrediction : IEquatable<YoloPrediction>
{
    public required float Score { get; init; }

    public required RectangleF Rectangle { get; init; }

    public YoloLabel? Label { get; init; }

    public int ClassIdx { get; init; }

    public int SampleIdx { get; init; }

    public YoloMask? Mask { get; init; }

    public override string ToString()
    {
        return $"{nameof(Score)}: {Score}, {nameof(Rectangle)}: {Rectangle}, {nameof(Label)}: {Label}, {nameof(ClassIdx)}: {ClassIdx}, {nameof(SampleIdx)}: {SampleIdx}, {nameof(Mask)}: {Mask}";
    }

    public static bool operator !=(YoloPrediction left, YoloPrediction right)
    {
        return !(left == right);
    }

    public static bool operator ==(YoloPrediction left, YoloPrediction right)
    {
        return left.Equals(right);
    }

    /// <summary>
    /// Mixes the same members that Equals compares, multiplying by 397 and XOR-ing each in. A null
    /// Label or Mask contributes zero.
    /// </summary>
    public override int GetHashCode()
    {
        unchecked
        {
            var hashCode = Score.GetHashCode();
            hashCode = (hashCode * 397) ^ Rectangle.GetHashCode();
            hashCode = (hashCode * 397) ^ (Label != null ? Label.GetHashCode() : 0);
            hashCode = (hashCode * 397) ^ ClassIdx;
            hashCode = (hashCode * 397) ^ SampleIdx;
            hashCode = (hashCode * 397) ^ (Mask != null ? Mask.GetHashCode() : 0);
            return hashCode;
        }
    }

    public override bool Equals(object? obj)
    {
        return obj is YoloPrediction other && Equals(other);
    }

    /// <summary>
    /// Label and Mask go through the static object.Equals, so two nulls match and otherwise their
    /// own Equals decides. float.Equals treats two NaN scores as equal, unlike ==.
    /// </summary>
    public bool Equals(YoloPrediction other)
    {
        return Score.Equals(other.Score)
            && Rectangle.Equals(other.Rectangle)
            && Equals(Label, other.Label)
            && ClassIdx == other.ClassIdx
            && SampleIdx == other.SampleIdx
            && Equals(Mask, other.Mask);
    }
}
