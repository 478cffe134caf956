/*
 * Declares the common contract for triggers that capture frames from a matched target window. It
 * covers a region, a capture source, frame-rate limits with the current rate and frame time,
 * cursor and preview switches, and Refresh. TTriggerResult is covariant, so a trigger with a
 * specific result type can be used where one with ICaptureTriggerResult is expected; results
 * arrive through ResultStream.
 */
using System;
using System.Drawing;
using Emgu.CV;
using Emgu.CV.Structure;
using LorraLia.Shared;
using LorraLia.Shared.Model;
using LorraLia.Shared.Services;
using LorraLia.Shared.Triggers;
using TordaLor.Modularity;

namespace LorraLia.OpenCVAuras.Triggers.WindowCapture;

public interface IWindowCaptureTrigger<out TTriggerResult> : IAuraTrigger, IHasAttachedWindow, IHasBoundsWindow
    where TTriggerResult : ICaptureTriggerResult
{
    IComplexPositionModel WindowRegion { get; }
    string CaptureSourceId { get; set; }
    double MinFramesPerSecond { get; set; }
    double MaxFramesPerSecond { get; set; }
    bool CaptureCursor { get; set; }
    bool EnablePreview { get; set; }
    double FramesPerSecond { get; }
    TimeSpan FrameTime { get; }
    WindowMatchExpression TargetWindow { get; set; }
    void Refresh();
    [Obsolete("Replaced with ResultSink. Use ResultSink instead. This will be removed in future versions.")]
    IObservable<Image<Bgr, Byte>> ImageSink { get; }
    IObservable<TTriggerResult> ResultStream { get; }
    Rectangle? Bounds { get; }
    Rectangle? BoundsScreen { get; }
}
