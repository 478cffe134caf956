/*
 * Snapshot of capture timing: when the last frame arrived, and moving statistics for frame rate
 * and for frame, capture, effects and processing durations, compared by value as a record struct.
 */
using System.Runtime.CompilerServices;
using LorraLia.Shared.Statistics;

namespace LorraLia.OpenCVAuras.Triggers.WindowCapture;

public readonly record struct WindowCaptureFrameStats
{
    public DateTime LastFrameTimestamp { get; init; }
    
    public MovingStatisticsValue<double> FramesPerSecond { get; init; }

    public MovingStatisticsValue<TimeSpan> FrameTime { get; init; }

    public MovingStatisticsValue<TimeSpan> CaptureTime { get; init; }

    public MovingStatisticsValue<TimeSpan> EffectsTime { get; init; }

    public MovingStatisticsValue<TimeSpan> ProcessingTime { get; init; }
}
