/*
 * Holds a BGR image together with its key points and descriptor matrix, each set once through init
 * properties, and owns all three: Dispose releases each. Equality compares the three members with
 * their own Equals, while the hash uses only the image.
 */
using System;
using Emgu.CV;
using Emgu.CV.Features2D;
using Emgu.CV.Structure;
using Emgu.CV.Util;

namespace LorraLia.Graphics.Scaffolding;

public sealed partial class ImageWithKeyPoints : IDisposable, IEquatable<ImageWithKeyPoints>
{
    public Image<Bgr, byte> Image { get; init; }
    
    public VectorOfKeyPoint KeyPoints { get; init; }
    
    public Mat Descriptors { get; init; }
    
    public void Dispose()
    {
        Descriptors.Dispose();
        Image.Dispose();
        KeyPoints.Dispose();
    }

    public override string ToString()
    {
        return $"{nameof(Image)}: {Image}, {nameof(KeyPoints)}: {KeyPoints.Size}, {nameof(Descriptors)}: {Descriptors.Size}";
    }

    public static bool operator !=(ImageWithKeyPoints left, ImageWithKeyPoints right)
    {
        return !(left == right);
    }

    public static bool operator ==(ImageWithKeyPoints left, ImageWithKeyPoints right)
    {
        // The static object.Equals returns true for two nulls or the same reference, false when
        // one side is null, and otherwise calls the typed Equals below.
        return Equals(left, right);
    }

    public override int GetHashCode()
    {
        return Image.GetHashCode();
    }

    public override bool Equals(object obj)
    {
        return obj is ImageWithKeyPoints other && Equals(other);
    }

    public bool Equals(ImageWithKeyPoints other)
    {
        if (other is null)
        {
            return false;
        }

        if (ReferenceEquals(this, other))
        {
            return true;
        }

        return Equals(Image, other.Image) && Equals(KeyPoints, other.KeyPoints) && Equals(Descriptors, other.Descriptors);
    }
}
