using System.Collections.Immutable;
using System.Drawing;
using System.Reactive.Disposables;
using System.Threading;
using Emgu.CV;
using Emgu.CV.Structure;
using LorraLia.OpenCVAuras.ML;
using LorraLia.OpenCVAuras.ML.Yolo;
using LorraLia.OpenCVAuras.Triggers.MLSearch;
using LorraLia.Shared.Services;
using TordaLor.Modularity;
using TordaLor.Scaffolding;

namespace LorraLia.OpenCVAuras.Nodes.MLSearch;

/// <summary>
/// Succeeds when the user's YOLO model (MLModelData, an ONNX file) finds an object of MLClassName (any class when
/// empty) on the screen with at least ConfidenceThreshold percent; a classification model's classes count alike.
/// The predictions and classifications also go to the blackboard.
/// </summary>
[AuraEntity(Name = "ML Search", Category = "Computer Vision")]
public sealed class MLSearchNode : CaptureNodeBase<MLSearchNodeProperties>
{
    private BinaryResourceRef modelData;
    private YoloModel yoloModel;

    public MLSearchNode()
    {
        Disposable.Create(() => yoloModel?.Dispose()).AddTo(Anchors);
    }

    public BinaryResourceRef MLModelData
    {
        get => modelData;
        set
        {
            modelData = value;
            yoloModel?.Dispose();
            yoloModel = null;
        }
    }

    public string MLClassName { get; set; }

    public double ConfidenceThreshold { get; set; } = 50;

    public double OverlapThreshold { get; set; } = 45;

    public MLExecutionProvider ExecutionProvider { get; set; }

    public MLMaskProcessingType MaskProcessingType { get; set; }

    public int InterOpNumThreads { get; set; }

    public int IntraOpNumThreads { get; set; }

    public bool OnScreenDrawBoundingBoxes { get; set; }

    public bool OnScreenDrawLabels { get; set; }

    public bool OnScreenDrawMasks { get; set; }

    public bool PreviewDrawBoundingBoxes { get; set; }

    public bool PreviewDrawLabels { get; set; }

    public bool PreviewDrawMasks { get; set; }

    protected override (bool Found, Rectangle? Bounds, object Result, string ResultVariable) Search(Image<Bgr, byte> image, CancellationToken cancellationToken)
    {
        var model = yoloModel ??= modelData?.Value is { Length: > 0 } bytes ? YoloModel.Load(bytes, ExecutionProvider, InterOpNumThreads, IntraOpNumThreads) : null;
        if (model == null)
        {
            var empty = new MLSearchDetectionResult { SuccessState = new Annotated<bool?>(false, "No model is loaded") };
            return (false, null, empty, WellKnownCvVariables.CvMLResult);
        }

        model.ConfidenceThreshold = (float)(ConfidenceThreshold / 100);
        model.OverlapThreshold = (float)(OverlapThreshold / 100);
        bool IsWanted(YoloLabel? label) => string.IsNullOrEmpty(MLClassName) || string.Equals(label?.Name, MLClassName, StringComparison.OrdinalIgnoreCase);
        var classifications = model.ModelType == YoloModelType.Classification
            ? model.Classify(image).Where(x => x.Score >= model.ConfidenceThreshold && IsWanted(x.Label)).ToImmutableArray()
            : ImmutableArray<YoloClassification>.Empty;
        var predictions = model.ModelType == YoloModelType.Classification
            ? ImmutableArray<YoloPrediction>.Empty
            : model.Predict(image, MaskProcessingType).Where(x => IsWanted(x.Label)).OrderByDescending(x => x.Score).ToImmutableArray();
        var found = !predictions.IsEmpty || !classifications.IsEmpty;
        var result = new MLSearchDetectionResult
        {
            Predictions = predictions,
            Classifications = classifications,
            Bounds = !predictions.IsEmpty ? Rectangle.Round(predictions[0].Rectangle) : found ? new Rectangle(Point.Empty, image.Size) : null,
            SuccessState = new Annotated<bool?>(found, $"{predictions.Length} objects, {classifications.Length} classes found"),
        };
        Blackboard?.AddOrUpdate(WellKnownCvVariables.CvMLResultPredictions, predictions);
        Blackboard?.AddOrUpdate(WellKnownCvVariables.CvMLResultClassifications, classifications);
        return (found, result.Bounds, result, WellKnownCvVariables.CvMLResult);
    }

    protected override void VisitLoad(MLSearchNodeProperties source)
    {
        base.VisitLoad(source);
        MLClassName = source.MLClassName;
        if (source.ConfidenceThreshold > 0)
        {
            ConfidenceThreshold = source.ConfidenceThreshold;
        }

        if (source.OverlapThreshold > 0)
        {
            OverlapThreshold = source.OverlapThreshold;
        }

        ExecutionProvider = source.ExecutionProvider;
        MaskProcessingType = source.MaskProcessingType;
        InterOpNumThreads = source.InterOpNumThreads;
        IntraOpNumThreads = source.IntraOpNumThreads;
        OnScreenDrawBoundingBoxes = source.OnScreenDrawBoundingBoxes;
        OnScreenDrawLabels = source.OnScreenDrawLabels;
        OnScreenDrawMasks = source.OnScreenDrawMasks;
        PreviewDrawBoundingBoxes = source.PreviewDrawBoundingBoxes;
        PreviewDrawLabels = source.PreviewDrawLabels;
        PreviewDrawMasks = source.PreviewDrawMasks;
        MLModelData = source.MLModelData;
    }

    protected override void VisitSave(MLSearchNodeProperties target)
    {
        base.VisitSave(target);
        target.MLClassName = MLClassName;
        target.ConfidenceThreshold = ConfidenceThreshold;
        target.OverlapThreshold = OverlapThreshold;
        target.ExecutionProvider = ExecutionProvider;
        target.MaskProcessingType = MaskProcessingType;
        target.InterOpNumThreads = InterOpNumThreads;
        target.IntraOpNumThreads = IntraOpNumThreads;
        target.OnScreenDrawBoundingBoxes = OnScreenDrawBoundingBoxes;
        target.OnScreenDrawLabels = OnScreenDrawLabels;
        target.OnScreenDrawMasks = OnScreenDrawMasks;
        target.PreviewDrawBoundingBoxes = PreviewDrawBoundingBoxes;
        target.PreviewDrawLabels = PreviewDrawLabels;
        target.PreviewDrawMasks = PreviewDrawMasks;
        target.MLModelData = MLModelData;
    }
}
