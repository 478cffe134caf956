/*
 * Bundles an image with its detected key points and their descriptor matrix, and owns all three
 * native objects. Dispose releases each of them, so none may be used afterwards. GetHashCode mixes
 * per-key-point fields with a descriptor hash. Equals compares the key points first, then the
 * descriptor matrix's shape and finally each of its cells.
 */
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using Emgu.CV;
using Emgu.CV.Structure;
using Emgu.CV.Util;

namespace LorraLia.OpenCVAuras.Scaffolding;

public sealed partial record ImageWithKeyPoints : IDisposable, IEquatable<ImageWithKeyPoints>
{
    public Image<Bgr, byte> Image { get; init; }

    public VectorOfKeyPoint KeyPoints { get; init; }

    /// <summary>
    /// Mat of type Image<Gray, byte> containing 1 row for each key point.
    /// Dims: (Keypoints x 32) - where keypoint is our32-dim feature vector computed by FREAK algorithm
    /// </summary>
    public Mat Descriptors { get; init; }
    
    public void Dispose()
    {
        Image?.Dispose();
        KeyPoints?.Dispose();
        Descriptors?.Dispose();
    }

    public override string ToString()
    {
        return $"Key Points: {KeyPoints.Size}, Descriptors: {Descriptors.Size}";
    }

    /// <summary>
    /// Only angle, class id, octave and position feed the hash, so key points that differ only in
    /// size or response hash alike. The seed 17 is folded with each point in turn, so the same
    /// points in another order give a different hash.
    /// </summary>
    public override int GetHashCode()
    {
        var keyPointsHashcode = 17;
        foreach (var keyPoint in KeyPoints.EnumerateKeyPoints())
        {
            var keyPointHashcode = HashCode.Combine(keyPoint.Angle, keyPoint.ClassId, keyPoint.Octave, keyPoint.Point);
            keyPointsHashcode = HashCode.Combine(keyPointsHashcode, keyPointHashcode);
        }
        
        return HashCode.Combine(keyPointsHashcode, CalcDescriptorHashcode());
    }

    public bool Equals(ImageWithKeyPoints? other)
    {
        if (ReferenceEquals(null, other))
        {
            return false;
        }

        if (ReferenceEquals(this, other))
        {
            return true;
        }

        if (!KeyPoints.Equals(other.KeyPoints))
        {
            return false;
        }

        // Size, element size and channel count are checked before the cell loop, so GetValue is
        // never asked for a cell the other matrix lacks.
        if (Descriptors.Size != other.Descriptors.Size)
        {
            return false;
        }

        if (Descriptors.ElementSize != other.Descriptors.ElementSize)
        {
            return false;
        }

        if (Descriptors.NumberOfChannels != other.Descriptors.NumberOfChannels)
        {
            return false;
        }

        // Cells are compared row by row, and the first differing cell ends the comparison.
        for (var rowIdx = 0; rowIdx < Descriptors.Rows; rowIdx++)
        {
            for (var colIdx = 0; colIdx < Descriptors.Cols; colIdx++)
            {
                if (Descriptors.GetValue(rowIdx, colIdx) != other.Descriptors.GetValue(rowIdx, colIdx))
                {
                    return false;
                }
            }
        }

        return true;
    }
}
