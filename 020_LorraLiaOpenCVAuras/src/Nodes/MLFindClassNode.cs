using System.Collections.Immutable;
using System.Drawing;
using System.Threading;
using Emgu.CV;
using Emgu.CV.Structure;
using LorraLia.OpenCVAuras.ML.Yolo;
using LorraLia.OpenCVAuras.Triggers.MLSearch;
using LorraLia.Shared.Services;
using PInvoke;
using TordaLor.Scaffolding;

namespace LorraLia.OpenCVAuras.Nodes.MLFindClass;

/// <summary>
/// Picks one of the objects that the tree's ML Search node found (CvMLResultPredictions on the blackboard): of those
/// passing one of ClassFilters (all when there are none), the first for the first filter in the list, the one of
/// highest confidence, or the one closest to the centre of the screen, to the mouse cursor (Windows only) or to the
/// bounds a search node of the tree found before (CvResultBounds). Fails when none passes.
/// </summary>
[AuraEntity(Name = "ML Find Class", Category = "Computer Vision")]
public sealed class MLFindClassNode : CaptureNodeBase<MLFindClassNodeProperties>
{
    public MLFindClassFilter[] ClassFilters { get; set; }

    public MLFindClassStrategy Strategy { get; set; }

    public MLFindClosestPointStrategy ClosestPointStrategy { get; set; }

    /// <summary>
    /// The prediction that passes a class filter and that strategy chooses, none when no prediction passes; point is
    /// what Closest measures to.
    /// </summary>
    public static YoloPrediction? Select(IReadOnlyList<YoloPrediction> predictions, IReadOnlyList<MLFindClassFilter> classFilters, MLFindClassStrategy strategy, PointF point)
    {
        var filters = classFilters is { Count: > 0 } ? classFilters : new[] { new MLFindClassFilter() };
        var passing = predictions.Where(x => filters.Any(filter => Passes(x, filter))).ToArray();
        if (passing.Length == 0)
        {
            return null;
        }

        return strategy switch
        {
            MLFindClassStrategy.HighestConfidence => passing.MaxBy(x => x.Score),
            MLFindClassStrategy.Closest => passing.MinBy(x => Distance(x.Rectangle, point)),
            _ => filters.SelectMany(filter => passing.Where(x => Passes(x, filter))).First(),
        };
    }

    protected override (bool Found, Rectangle? Bounds, object Result, string ResultVariable) Search(Image<Bgr, byte> image, CancellationToken cancellationToken)
    {
        var predictions = Blackboard != null && Blackboard.TryGetValue<ImmutableArray<YoloPrediction>>(WellKnownCvVariables.CvMLResultPredictions, out var found) && !found.IsDefault
            ? found
            : ImmutableArray<YoloPrediction>.Empty;
        PointF? point = Strategy != MLFindClassStrategy.Closest ? PointF.Empty : ClosestPointStrategy switch
        {
            MLFindClosestPointStrategy.ClosestToCursor => User32.GetMouseCursorPosition(),
            MLFindClosestPointStrategy.ClosestToPoint => Blackboard != null && Blackboard.TryGetValue<Rectangle?>(WellKnownCvVariables.CvResultBounds, out var bounds) && bounds != null
                ? new PointF(bounds.Value.X + bounds.Value.Width / 2f, bounds.Value.Y + bounds.Value.Height / 2f)
                : null,
            _ => new PointF(image.Width / 2f, image.Height / 2f),
        };
        var chosen = point == null ? null : Select(predictions, ClassFilters, Strategy, point.Value);
        var result = new MLSearchDetectionResult
        {
            Predictions = chosen == null ? ImmutableArray<YoloPrediction>.Empty : ImmutableArray.Create(chosen.Value),
            Bounds = chosen == null ? null : Rectangle.Round(chosen.Value.Rectangle),
            SuccessState = new Annotated<bool?>(chosen != null, point == null ? "No point to measure to" : $"{chosen?.Label?.Name ?? "Nothing"} chosen of {predictions.Length} objects"),
        };
        return (chosen != null, result.Bounds, result, WellKnownCvVariables.CvMLResult);
    }

    protected override void VisitLoad(MLFindClassNodeProperties source)
    {
        base.VisitLoad(source);
        ClassFilters = source.ClassFilters;
        Strategy = source.Strategy;
        ClosestPointStrategy = source.ClosestPointStrategy;
    }

    protected override void VisitSave(MLFindClassNodeProperties target)
    {
        base.VisitSave(target);
        target.ClassFilters = ClassFilters;
        target.Strategy = Strategy;
        target.ClosestPointStrategy = ClosestPointStrategy;
    }

    private static bool Passes(YoloPrediction prediction, MLFindClassFilter filter)
    {
        var size = prediction.Rectangle.Size;
        return (string.IsNullOrEmpty(filter.ClassName) || string.Equals(prediction.Label?.Name, filter.ClassName, StringComparison.OrdinalIgnoreCase))
               && prediction.Score * 100 >= filter.ConfidenceThreshold.Value
               && IsIn(size.Width * size.Height, filter.AreaThreshold)
               && IsIn(size.Width, filter.WidthThreshold)
               && IsIn(size.Height, filter.HeightThreshold);
    }

    private static bool IsIn(float value, ValueRange<float> range) => value >= range.Min && (!range.UseUpperBound || value <= range.Max);

    private static double Distance(RectangleF rectangle, PointF point)
    {
        var dx = rectangle.X + rectangle.Width / 2 - point.X;
        var dy = rectangle.Y + rectangle.Height / 2 - point.Y;
        return Math.Sqrt(dx * dx + dy * dy);
    }
}
