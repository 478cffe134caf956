/*
 * Declares the contract for an aura trigger that captures images from a window chosen by a match
 * expression, with capture settings, frame-rate limits, the matched window, a stream of captured
 * frames, and nullable region bounds in three variants.
 */
using System;
using System.Drawing;
using LorraLia.Shared;
using LorraLia.Shared.Model;
using LorraLia.Shared.Services;
using LorraLia.Shared.Triggers;
using Emgu.CV;
using Emgu.CV.Structure;
using TordaLor.Native;

namespace LorraLia.OpenCVAuras.Triggers.WindowCapture;

public interface IWindowCaptureTrigger : IAuraTrigger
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
    IWindowHandle ActiveWindow { get; }
    /// <summary>
    /// Captured frames are published as an observable of 8-bit BGR Emgu CV images, so consumers
    /// subscribe instead of polling.
    /// </summary>
    IObservable<Image<Bgr, byte>> ImageSink { get; }
    Rectangle? Bounds { get; }
    Rectangle? BoundsScreen { get; }
    Rectangle? BoundsWindow { get; }
}
