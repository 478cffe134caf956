/*
 * Defines the window-capture trigger result and an event argument that pairs a detection result
 * with capture state and viewport matrices. Its helpers map a rectangle, or one anchor point of
 * it, through a single matrix: ToScreen and ToScreenPoint use WorldToScreen, and ToWindow and
 * ToWindowPoint use WorldToWindow. Each ImageSharp rectangle overload first converts with
 * ToWinRectangle, then calls the System.Drawing overload, so each target has one mapping path.
 */
using System.Drawing;
using System.Numerics;
using System.Runtime.CompilerServices;
using LorraLia.Shared.Model;
using LorraLia.Shared.Scaffolding;
using Emgu.CV.Structure;
using SharpDX;
using AnchorType = LorraLia.Shared.Model.RegionAnchorType;
using PointF = System.Drawing.PointF;

namespace LorraLia.OpenCVAuras.Triggers.WindowCapture;

public sealed partial record WindowCaptureTriggerResult : ICaptureTriggerDetectionResult
{
    public required ViewportTransformationMatrices ViewportTransforms { get; init; }
}

/// <summary>
/// The matrices come from the constructor, while Detected and Captured are set only through
/// initializers; if these are left out, Captured is null and Detected is its type's default.
/// </summary>
public sealed class WindowImageProcessedEventArgs<TDetectionResult>(ViewportTransformationMatrices viewportTransforms)
    where TDetectionResult : ICaptureTriggerDetectionResult
{
    public ViewportTransformationMatrices ViewportTransforms  { get; init; } = viewportTransforms;

    public TDetectionResult Detected { get; init; }
    public ICaptureTriggerState Captured { get; init; }

    /// <summary>
    /// Returns integer bounds, because it goes through the Rectangle overload.
    /// </summary>
    public Rectangle ToScreen(SixLabors.ImageSharp.Rectangle local)
    {
        return ToScreen(local.ToWinRectangle());
    }
    
    public Rectangle ToScreen(Rectangle local)
    {
        return ViewportTransforms.WorldToScreen.TransformRectangle(local);
    }

    /// <summary>
    /// Returns RectangleF and keeps fractional coordinates, unlike the Rectangle overload.
    /// </summary>
    public RectangleF ToScreen(RectangleF local)
    {
        return ViewportTransforms.WorldToScreen.TransformRectangle(local);
    }

    /// <summary>
    /// Picks one point on the rectangle by anchorType, the center unless another anchor is given,
    /// then maps only that point.
    /// </summary>
    public Point ToScreenPoint(SixLabors.ImageSharp.Rectangle local, AnchorType anchorType = AnchorType.Center)
    {
        return ToScreenPoint(local.ToWinRectangle(), anchorType);
    }
    
    public Point ToScreenPoint(Rectangle local, AnchorType anchorType = AnchorType.Center)
    {
        return ViewportTransforms.WorldToScreen.TransformPoint(local.LocationOf(anchorType));
    }
    
    public PointF ToScreenPoint(RectangleF local, AnchorType anchorType = AnchorType.Center)
    {
        return ViewportTransforms.WorldToScreen.TransformPoint(local.LocationOf(anchorType));
    }
    
    /// <summary>
    /// Same shape as ToScreen, but through WorldToWindow instead of WorldToScreen.
    /// </summary>
    public RectangleF ToWindow(RectangleF local)
    {
        return ViewportTransforms.WorldToWindow.TransformRectangle(local);
    }
    
    public Rectangle ToWindow(SixLabors.ImageSharp.Rectangle local)
    {
        return ToWindow(local.ToWinRectangle());
    }
    
    public Rectangle ToWindow(Rectangle local)
    {
        return ViewportTransforms.WorldToWindow.TransformRectangle(local);
    }

    public Point ToWindowPoint(SixLabors.ImageSharp.Rectangle local, AnchorType anchorType = AnchorType.Center)
    {
        return ToWindowPoint(local.ToWinRectangle(), anchorType);
    }
    
    public Point ToWindowPoint(Rectangle local, AnchorType anchorType = AnchorType.Center)
    {
        return ViewportTransforms.WorldToWindow.TransformPoint(local.LocationOf(anchorType));
    }
    
    public PointF ToWindowPoint(RectangleF local, AnchorType anchorType = AnchorType.Center)
    {
        return ViewportTransforms.WorldToWindow.TransformPoint(local.LocationOf(anchorType));
    }

    /// <summary>
    /// Captured is left out of the text; a null Detected prints as an empty string.
    /// </summary>
    public override string ToString()
    {
        return $"{nameof(ViewportTransforms)}: {ViewportTransforms}, {nameof(Detected)}: {Detected}";
    }
}
