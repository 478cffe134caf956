using System.Drawing;
using System.Numerics;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using System.Threading.Tasks;
using Emgu.CV;
using Emgu.CV.Structure;
using LorraLia.Graphics.Scaffolding;
using LorraLia.OpenCVAuras.Services;
using LorraLia.Shared.Model;
using LorraLia.Shared.Services;
using LorraLia.Shared.Statistics;
using LorraLia.Shared.Triggers;
using TordaLor.Scaffolding;

namespace LorraLia.OpenCVAuras.Triggers.WindowCapture;

/// <summary>
/// Base of the capture triggers: takes the image of the target window (through IWindowImageCapture), cuts it to the
/// target region (WindowRegion, relative to the window), hands that to Detect and turns active while the detection succeeds. On Windows frames are taken
/// on a timer at MaxFramesPerSecond; Refresh takes one on demand. Detected bounds are in the coordinates of the
/// searched region ("world"); the transforms map them to the window and the screen.
/// </summary>
public abstract class WindowCaptureTriggerBase<TProperties, TDetectionResult> : AuraTriggerBase<TProperties>, IWindowCaptureTrigger<TDetectionResult>
    where TProperties : WindowCaptureTriggerProperties, new()
    where TDetectionResult : class, ICaptureTriggerDetectionResult
{
    private readonly BehaviorSubject<Annotated<bool?>> detectedState = new(new Annotated<bool?>(null));
    private readonly Subject<WindowImageProcessedEventArgs<TDetectionResult>> whenImageProcessed = new();
    private readonly IWindowSelector windowSelector;
    private readonly IWindowImageCapture imageCapture;
    private readonly object gate = new();
    private WindowImageProcessedEventArgs<TDetectionResult> lastProcessed;
    private WindowCaptureFrameStats frameStats;

    protected WindowCaptureTriggerBase(IWindowSelector windowSelector, IWindowImageCapture imageCapture, IComplexPositionModel windowRegion)
    {
        this.windowSelector = windowSelector;
        this.imageCapture = imageCapture;
        WindowRegion = windowRegion.AddTo(Anchors);
        detectedState.AddTo(Anchors);
        whenImageProcessed.AddTo(Anchors);

        if (OperatingSystem.IsWindows())
        {
            Observable.Defer(() => Observable.Timer(TimeSpan.FromSeconds(1 / Math.Max(MaxFramesPerSecond, 0.1))))
                .Repeat()
                .Where(_ => IsEnabled && windowSelector.ActiveWindow != null)
                .SubscribeSafe(_ => RefreshFrame(), Log.HandleUiException)
                .AddTo(Anchors);
        }
    }

    public IComplexPositionModel WindowRegion { get; }

    /// <summary>
    /// The searched part of the window (WindowRegion's bounds), relative to the window; empty for the whole window.
    /// </summary>
    public Rectangle TargetRegion => new(WindowRegion.Bounds.X, WindowRegion.Bounds.Y, WindowRegion.Bounds.Width, WindowRegion.Bounds.Height);

    public Rectangle? WindowBorders => windowSelector.ActiveWindow?.WindowBounds;

    public Rectangle? WindowRect => windowSelector.ActiveWindow?.WindowBounds;

    public string CaptureSourceId { get; set; }

    public double MinFramesPerSecond { get; set; } = 1;

    public double MaxFramesPerSecond { get; set; } = 10;

    public bool CaptureCursor { get; set; }

    public bool IsPreviewEnabled { get; set; }

    public bool CaptureBorderless { get; set; }

    public bool AllowWindowSelection => true;

    public bool LowLatencyCapture { get; set; }

    public WindowMatchExpression TargetWindow
    {
        get => windowSelector.TargetWindow;
        set => windowSelector.TargetWindow = value;
    }

    public bool OnScreenDrawWindow { get; set; }

    public bool OnScreenDrawWindowRegion { get; set; }

    public Rectangle? Bounds => lastProcessed?.Detected?.Bounds;

    public Rectangle? BoundsScreen => lastProcessed?.Detected?.Bounds is { } bounds ? lastProcessed.ToScreen(bounds) : null;

    public ViewportTransformationMatrices ViewportTransforms => lastProcessed?.ViewportTransforms ?? ViewportTransformationMatrices.Identity;

    public IObservable<TDetectionResult> ResultStream => whenImageProcessed.Select(x => x.Detected);

    public IObservable<WindowImageProcessedEventArgs<TDetectionResult>> WhenImageProcessed => whenImageProcessed;

    public WindowCaptureFrameStats GetFrameStats() => frameStats;

    /// <summary>
    /// A frame of the capture loop: a frame that fails is logged and the loop goes on with the next one.
    /// </summary>
    private void RefreshFrame()
    {
        try
        {
            Refresh();
        }
        catch (Exception e)
        {
            Log.Warn($"Failed to process a frame of {TargetWindow}: {e.Message}", e);
        }
    }

    public Task<WindowImageProcessedEventArgs<TDetectionResult>> RefreshAsync(CancellationToken cancellationToken = default)
    {
        return Task.Run(() => Refresh(cancellationToken), cancellationToken);
    }

    /// <summary>
    /// Captures the target window, searches the target region of the image and publishes the result.
    /// </summary>
    public WindowImageProcessedEventArgs<TDetectionResult> Refresh(CancellationToken cancellationToken = default)
    {
        lock (gate)
        {
            var started = DateTime.Now;
            var window = windowSelector.ActiveWindow;
            var input = imageCapture.Capture(window).InputImage;
            var captured = DateTime.Now;
            var region = TargetRegion.IsEmpty
                ? new Rectangle(Point.Empty, input.Size)
                : Rectangle.Intersect(TargetRegion, new Rectangle(Point.Empty, input.Size));

            TDetectionResult detected;
            var output = input.Clone();
            using (input.UseROI(region))
            using (output.UseROI(region))
            {
                cancellationToken.ThrowIfCancellationRequested();
                detected = Detect(input, output, cancellationToken);
            }

            var windowOrigin = window?.WindowBounds.Location ?? Point.Empty;
            var worldToWindow = Matrix3x2.CreateTranslation(region.X, region.Y);
            var worldToScreen = worldToWindow * Matrix3x2.CreateTranslation(windowOrigin.X, windowOrigin.Y);
            Matrix3x2.Invert(worldToScreen, out var screenToWorld);
            Matrix3x2.Invert(worldToWindow, out var windowToWorld);
            var processed = new WindowImageProcessedEventArgs<TDetectionResult>(new ViewportTransformationMatrices
            {
                VisualEffects = Matrix3x2.Identity,
                WindowRegion = worldToWindow,
                WorldToWindow = worldToWindow,
                WindowToWorld = windowToWorld,
                WorldToScreen = worldToScreen,
                ScreenToWorld = screenToWorld,
                ScreenToWindow = Matrix3x2.CreateTranslation(-windowOrigin.X, -windowOrigin.Y),
            })
            {
                Detected = detected,
                Captured = new CaptureTriggerState(input, output),
            };

            var finished = DateTime.Now;
            frameStats = frameStats with
            {
                LastFrameTimestamp = finished,
                CaptureTime = NextSample(frameStats.CaptureTime, captured - started),
                ProcessingTime = NextSample(frameStats.ProcessingTime, finished - captured),
                FrameTime = NextSample(frameStats.FrameTime, finished - started),
            };
            lastProcessed = processed;
            detectedState.OnNext(detected.SuccessState ?? new Annotated<bool?>(detected.Success));
            whenImageProcessed.OnNext(processed);
            return processed;
        }
    }

    /// <summary>
    /// Searches image (the target region of the captured frame) and may draw what it found onto output, the same
    /// region of a copy of the frame.
    /// </summary>
    protected abstract TDetectionResult Detect(Image<Bgr, byte> image, Image<Bgr, byte> output, CancellationToken cancellationToken);

    /// <summary>
    /// Adds a sample: the average moves a tenth of the way towards it (the first sample sets every value).
    /// </summary>
    private static MovingStatisticsValue<TimeSpan> NextSample(MovingStatisticsValue<TimeSpan> value, TimeSpan sample)
    {
        var isFirst = value.Max == TimeSpan.Zero;
        return new MovingStatisticsValue<TimeSpan>
        {
            Current = sample,
            Min = isFirst || sample < value.Min ? sample : value.Min,
            Max = sample > value.Max ? sample : value.Max,
            Average = isFirst ? sample : value.Average * 0.9 + sample * 0.1,
        };
    }

    protected static void DrawBounds(Image<Bgr, byte> output, Rectangle bounds)
    {
        output.DrawPolyline(new[] { bounds.Location, new Point(bounds.Right, bounds.Top), new Point(bounds.Right, bounds.Bottom), new Point(bounds.Left, bounds.Bottom) }, true, new Bgr(0, 255, 0), 2);
    }

    protected override IObservable<Annotated<bool?>> CreateTriggerEventSource()
    {
        return detectedState;
    }

    protected override void VisitLoad(TProperties source)
    {
        base.VisitLoad(source);
        TargetWindow = source.WindowMatchParams;
        if (source.TargetWindowRegion != null)
        {
            WindowRegion.Properties = source.TargetWindowRegion;
        }

        IsPreviewEnabled = source.EnablePreview;
        if (source.MaxFramesPerSecond > 0)
        {
            MaxFramesPerSecond = source.MaxFramesPerSecond;
        }

        if (source.MinFramesPerSecond > 0)
        {
            MinFramesPerSecond = source.MinFramesPerSecond;
        }

        LowLatencyCapture = source.LowLatencyCapture;
        CaptureSourceId = source.CaptureSourceName;
        CaptureCursor = source.CaptureCursor;
        CaptureBorderless = source.CaptureBorderless;
    }

    protected override void VisitSave(TProperties target)
    {
        base.VisitSave(target);
        target.WindowMatchParams = TargetWindow;
        target.TargetWindowRegion = WindowRegion.Properties;
        target.EnablePreview = IsPreviewEnabled;
        target.MaxFramesPerSecond = MaxFramesPerSecond;
        target.MinFramesPerSecond = MinFramesPerSecond;
        target.LowLatencyCapture = LowLatencyCapture;
        target.CaptureSourceName = CaptureSourceId;
        target.CaptureCursor = CaptureCursor;
        target.CaptureBorderless = CaptureBorderless;
    }

    private sealed record CaptureTriggerState(Image<Bgr, byte> InputImage, Image<Bgr, byte> OutputImage) : ICaptureTriggerState;
}
