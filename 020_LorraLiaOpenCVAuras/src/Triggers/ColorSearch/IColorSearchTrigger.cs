/*
 * Contracts for a capture trigger that compares a color from the captured frame against a target
 * color. The detection result reports System.Drawing colors with a similarity value. The trigger
 * itself exposes WPF media colors through the Color alias, so values passing between the two types
 * need conversion. SourceColor is nullable, so it may be absent.
 */
using System.Drawing;
using LorraLia.OpenCVAuras.Triggers.ColorSearch;
using LorraLia.OpenCVAuras.Triggers.WindowCapture;
using LorraLia.Shared.Model;
using TordaLor.Modularity;
using TordaLor.Scaffolding;
using LorraLia.Shared.Services;
using LorraLia.Shared.Triggers;
using TordaLor.Native;
using System.Collections.Concurrent;
using System.Collections.Immutable;
using System.Drawing.Imaging;
using Emgu.CV;
using Emgu.CV.CvEnum;
using Emgu.CV.Structure;
using Emgu.CV.Util;
using TordaLor.Common;
using TordaLor.Logging;
using Size = System.Windows.Size;
using Point = System.Windows.Point;
using Rectangle = System.Drawing.Rectangle;
using CvInvoke = Emgu.CV.CvInvoke;
using Color = System.Windows.Media.Color;

namespace LorraLia.OpenCVAuras.Triggers.ColorSearch;

public interface IColorSearchDetectionResult : ICaptureTriggerDetectionResult
{
    double Similarity { get; init; }
    
    System.Drawing.Color TargetColor { get; init; }
    
    System.Drawing.Color SourceColor { get; init; }
}

public interface IColorSearchTrigger : IWindowCaptureTrigger<IColorSearchDetectionResult>
{
    Color? SourceColor { get; }
    
    Color TargetColor { get; set; }
    
    double ColorSimilarity { get; }
    
    /// <summary>
    /// User-set limit, whereas ColorSimilarity is read-only and reports the measured value.
    /// </summary>
    double ColorSimilarityThreshold { get; set; }
    
    ColorSimilarityMethod SimilarityMethod { get; set; }
    
    ColorComparisonGranularity ColorComparisonGranularity { get; set; }
}
