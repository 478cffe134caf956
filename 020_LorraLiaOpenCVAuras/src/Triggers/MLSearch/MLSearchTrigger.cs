using System.Collections.Immutable;
using System.Drawing;
using System.Reactive.Disposables;
using System.Threading;
using Emgu.CV;
using Emgu.CV.Structure;
using LorraLia.OpenCVAuras.ML;
using LorraLia.OpenCVAuras.ML.Yolo;
using LorraLia.OpenCVAuras.Services;
using LorraLia.OpenCVAuras.Triggers.WindowCapture;
using LorraLia.Shared.Model;
using LorraLia.Shared.Services;
using TordaLor.Modularity;
using TordaLor.Scaffolding;

namespace LorraLia.OpenCVAuras.Triggers.MLSearch;

/// <summary>
/// Runs the user's YOLO model (MLModelData, an ONNX file) over the target region: a detection model's predictions,
/// or a classification model's classes, that reach ConfidenceThreshold (percent) and are of MLClassName (any class
/// when empty) are found; the best one gives the bounds.
/// </summary>
[AuraEntity(Name = "ML Search", Category = "Computer Vision")]
public sealed class MLSearchTrigger : WindowCaptureTriggerBase<MLSearchTriggerProperties, IMLSearchDetectionResult>, IMLSearchTrigger
{
    private BinaryResourceRef modelData;
    private YoloModel yoloModel;

    public MLSearchTrigger(IWindowSelector windowSelector, IWindowImageCapture imageCapture, IComplexPositionModel windowRegion) : base(windowSelector, imageCapture, windowRegion)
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

    public double Confidence { get; private set; }

    public double ConfidenceThreshold { get; set; } = 50;

    public double OverlapThreshold { get; set; } = 45;

    public int InterOpNumThreads { get; set; }

    public int IntraOpNumThreads { get; set; }

    public MLMaskProcessingType MaskProcessingType { get; set; }

    public ImmutableArray<YoloPrediction> Predictions { get; private set; } = ImmutableArray<YoloPrediction>.Empty;

    public ImmutableArray<YoloClassification> Classifications { get; private set; } = ImmutableArray<YoloClassification>.Empty;

    public MLExecutionProvider ExecutionProvider { get; set; }

    public IYoloModel YoloModel => yoloModel;

    public bool OnScreenDrawBoundingBoxes { get; set; }

    public bool OnScreenDrawLabels { get; set; }

    public bool OnScreenDrawMasks { get; set; }

    public void LoadModelFromBytes(byte[] modelBytes)
    {
        MLModelData = new BinaryResourceRef { Value = modelBytes };
    }

    protected override IMLSearchDetectionResult Detect(Image<Bgr, byte> image, Image<Bgr, byte> output, CancellationToken cancellationToken)
    {
        var model = yoloModel ??= LoadModel();
        if (model == null)
        {
            return new MLSearchDetectionResult { SuccessState = new Annotated<bool?>(false, "No model is loaded") };
        }

        model.ConfidenceThreshold = (float)(ConfidenceThreshold / 100);
        model.OverlapThreshold = (float)(OverlapThreshold / 100);
        bool IsWanted(YoloLabel? label) => string.IsNullOrEmpty(MLClassName) || string.Equals(label?.Name, MLClassName, StringComparison.OrdinalIgnoreCase);

        if (model.ModelType == YoloModelType.Classification)
        {
            var classifications = model.Classify(image).Where(x => x.Score >= model.ConfidenceThreshold && IsWanted(x.Label)).ToImmutableArray();
            Classifications = classifications;
            Predictions = ImmutableArray<YoloPrediction>.Empty;
            Confidence = classifications.IsEmpty ? 0 : classifications[0].Score * 100;
            return new MLSearchDetectionResult
            {
                Classifications = classifications,
                Predictions = ImmutableArray<YoloPrediction>.Empty,
                Bounds = classifications.IsEmpty ? null : new Rectangle(Point.Empty, image.Size),
                SuccessState = new Annotated<bool?>(!classifications.IsEmpty, classifications.IsEmpty ? "No class found" : $"Class {classifications[0].Label.Name}, {Confidence:F1}%"),
            };
        }

        var predictions = model.Predict(image, MaskProcessingType).Where(x => IsWanted(x.Label)).OrderByDescending(x => x.Score).ToImmutableArray();
        Predictions = predictions;
        Classifications = ImmutableArray<YoloClassification>.Empty;
        Confidence = predictions.IsEmpty ? 0 : predictions[0].Score * 100;
        foreach (var prediction in predictions)
        {
            DrawBounds(output, Rectangle.Round(prediction.Rectangle));
        }

        return new MLSearchDetectionResult
        {
            Predictions = predictions,
            Classifications = ImmutableArray<YoloClassification>.Empty,
            Bounds = predictions.IsEmpty ? null : Rectangle.Round(predictions[0].Rectangle),
            SuccessState = new Annotated<bool?>(!predictions.IsEmpty, predictions.IsEmpty ? "Nothing found" : $"{predictions.Length} found, best {predictions[0].Label?.Name} {Confidence:F1}%"),
        };
    }

    private YoloModel LoadModel()
    {
        if (modelData?.Value is not { Length: > 0 } bytes)
        {
            return null;
        }

        return ML.YoloModel.Load(bytes, ExecutionProvider, InterOpNumThreads, IntraOpNumThreads);
    }

    protected override void VisitLoad(MLSearchTriggerProperties source)
    {
        base.VisitLoad(source);
        MLClassName = source.MLClassName;
        if (source.SimilarityThreshold > 0)
        {
            ConfidenceThreshold = source.SimilarityThreshold;
        }

        if (source.OverlapThreshold > 0)
        {
            OverlapThreshold = source.OverlapThreshold;
        }

        ExecutionProvider = source.ExecutionProvider;
        MaskProcessingType = source.MaskProcessingType;
        InterOpNumThreads = source.InterOpNumThreads;
        IntraOpNumThreads = source.IntraOpNumThreads;
        MLModelData = source.MLModelData;
    }

    protected override void VisitSave(MLSearchTriggerProperties target)
    {
        base.VisitSave(target);
        target.MLClassName = MLClassName;
        target.SimilarityThreshold = ConfidenceThreshold;
        target.OverlapThreshold = OverlapThreshold;
        target.ExecutionProvider = ExecutionProvider;
        target.MaskProcessingType = MaskProcessingType;
        target.InterOpNumThreads = InterOpNumThreads;
        target.IntraOpNumThreads = IntraOpNumThreads;
        target.MLModelData = MLModelData;
    }
}

/// <summary>
/// The predictions (detection models) or classes (classification models) an ML search found.
/// </summary>
internal sealed record MLSearchDetectionResult : IMLSearchDetectionResult
{
    public ImmutableArray<YoloClassification> Classifications { get; init; } = ImmutableArray<YoloClassification>.Empty;

    public ImmutableArray<YoloPrediction> Predictions { get; init; } = ImmutableArray<YoloPrediction>.Empty;

    public Rectangle? Bounds { get; init; }

    public bool? Success => SuccessState?.Value;

    public Annotated<bool?> SuccessState { get; init; }
}
