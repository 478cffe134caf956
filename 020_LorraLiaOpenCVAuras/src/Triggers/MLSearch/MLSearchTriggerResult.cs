/*
 * Holds what a machine-learning search trigger reports: the viewport matrices used and an array of
 * predictions. Each prediction has a name, score, color and bounding rectangle, plus string forms
 * of those bounds.
 */
using System.Drawing;
using System.Numerics;
using System.Runtime.CompilerServices;
using LorraLia.Shared.Model;
using LorraLia.Shared.Scaffolding;
using Emgu.CV.Structure;
using LorraLia.OpenCVAuras.Triggers.WindowCapture;
using LorraLia.Shared.Statistics;
using TordaLor.Native;
using SharpDX;
using AnchorType = LorraLia.Shared.Model.RegionAnchorType;
using PointF = System.Drawing.PointF;

namespace LorraLia.OpenCVAuras.Triggers.MLSearch;

public sealed partial record MLSearchTriggerResult : ICaptureTriggerDetectionResult
{
    public required ViewportTransformationMatrices ViewportTransforms { get; init; }
    public required MLPredictionItem[] Predictions { get; init; }
}

public sealed record MLPredictionItem
{
    public required string Name { get; init; }
    
    public float Score { get; init; }
    
    public System.Windows.Media.Color Color { get; init; }
    
    public Rectangle Bounds { get; init; }
    
    /// <summary>
    /// Joins Location and Size with a hyphen, each in its default text form.
    /// </summary>
    public string BoundsAsString => $"{Bounds.Location}-{Bounds.Size}";
    
    /// <summary>
    /// Width and Height are ints, so F1 adds one decimal: a 40 by 25 size gives 40.0x25.0.
    /// </summary>
    public string SizeAsString => $"{Bounds.Size.Width:F1}x{Bounds.Size.Height:F1}";
    
    public string LocationAsString => $"{Bounds.Location.ToFormattedString()}";
    
    public override string ToString()
    {
        // Leaves out Color and the derived strings, so two items differing only in color print
        // alike.
        return $"{nameof(Name)} = {Name}, {nameof(Score)} = {Score}, {nameof(Bounds)} = {Bounds}";
    }
}
