using System.Drawing;
using Emgu.CV;
using Emgu.CV.Structure;

namespace LorraLia.OpenCVAuras.ML.Yolo;

/// <summary>
/// Represents a mask and a location where it is from (bounds)
/// </summary>
public readonly record struct YoloMask : IDisposable
{
    /// <summary>
    /// Should always be rectangular image that matches MaskBounds
    /// </summary>
    public required Image<Gray, float> MaskImage { get; init; }

    /// <summary>
    /// Location and size of this mask in original image
    /// </summary>
    public required RectangleF MaskBounds { get; init; }

    /// <summary>
    /// Only the image is released; the bounds are a plain value.
    /// </summary>
    public void Dispose()
    {
        MaskImage?.Dispose();
    }
}
