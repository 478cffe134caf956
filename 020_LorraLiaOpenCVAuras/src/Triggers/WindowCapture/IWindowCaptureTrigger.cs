/*
 * Contracts for triggers that capture a window or screen region and analyze each frame. The
 * non-generic interface holds capture settings: source id, target window match, frame-rate bounds,
 * cursor and border options, preview, overlays and viewport transforms. The generic interface adds
 * the typed per-frame result. Callers can subscribe to WhenImageProcessed or pull Refresh
 * synchronously or asynchronously with a cancellation token. ResultStream and the untyped Bounds
 * properties remain only as obsolete paths.
 */
using System;
using System.Collections.Immutable;
using System.Drawing;
using Emgu.CV;
using Emgu.CV.CvEnum;
using Emgu.CV.Structure;
using LorraLia.Shared.Triggers;
using TordaLor.Native;
using LorraLia.OpenCVAuras.Services;
using LorraLia.Shared.Services;
using TordaLor.Modularity;
using TordaLor.UI;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using LorraLia.Shared.Model;

namespace LorraLia.OpenCVAuras.Triggers.WindowCapture;

public interface IWindowCaptureTrigger : IAuraTrigger
{
    IComplexPositionModel WindowRegion { get; }
    
    Rectangle? WindowBorders { get; }
    
    Rectangle? WindowRect { get; }

    string CaptureSourceId { get; set; }

    double MinFramesPerSecond { get; set; }

    double MaxFramesPerSecond { get; set; }
    
    WindowCaptureFrameStats GetFrameStats();

    bool CaptureCursor { get; set; }
    
    bool IsPreviewEnabled { get; set; }
    
    bool CaptureBorderless { get; set; }
    
    bool AllowWindowSelection { get; }
    
    bool LowLatencyCapture { get; set; }
    
    WindowMatchExpression TargetWindow { get; set; }
    
    bool OnScreenDrawWindow { get; set; }

    bool OnScreenDrawWindowRegion { get; set; }
    
    [Obsolete("Preferred way is to subscribe to WhenImageProcessed or pull Refresh manually")]
    Rectangle? Bounds { get; }
    
    [Obsolete("Preferred way is to subscribe to WhenImageProcessed or pull Refresh manually")]
    Rectangle? BoundsScreen { get; }
    
    ViewportTransformationMatrices ViewportTransforms { get; }
}

/// <summary>
/// The constraint ties each result type to ICaptureTriggerDetectionResult, so generic consumers can
/// always read Bounds and Success.
/// </summary>
public interface IWindowCaptureTrigger<TDetectionResult> : IWindowCaptureTrigger
    where TDetectionResult : ICaptureTriggerDetectionResult
{
    [Obsolete("Replaced with WhenImageProcessed. Use WhenImageProcessed instead. This will be removed in one of future versions.")]
    [Browsable(false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    IObservable<TDetectionResult> ResultStream { get; }

    IObservable<WindowImageProcessedEventArgs<TDetectionResult>> WhenImageProcessed { get; }
    
    WindowImageProcessedEventArgs<TDetectionResult> Refresh(CancellationToken cancellationToken = default);

    Task<WindowImageProcessedEventArgs<TDetectionResult>> RefreshAsync(CancellationToken cancellationToken = default);
}
