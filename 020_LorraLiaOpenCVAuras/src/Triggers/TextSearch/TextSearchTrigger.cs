using System.Collections.Immutable;
using System.Drawing;
using System.Threading;
using Emgu.CV;
using Emgu.CV.CvEnum;
using Emgu.CV.Structure;
using LorraLia.OpenCVAuras.Services;
using LorraLia.OpenCVAuras.Triggers.WindowCapture;
using LorraLia.Shared.Model;
using LorraLia.Shared.Services;
using TordaLor.Evaluators;
using TordaLor.Scaffolding;
using TordaLor.UI.Evaluators;

namespace LorraLia.OpenCVAuras.Triggers.TextSearch;

/// <summary>
/// Recognizes the text of the target region with the engine named by EngineId, after turning it gray, scaling it by
/// ScaleFactor and optionally inverting and thresholding it (Otsu); found while the text matches TargetText.
/// </summary>
[AuraEntity(Name = "Text Search", Category = "Computer Vision")]
public sealed class TextSearchTrigger : WindowCaptureTriggerBase<TextSearchTriggerProperties, ITextSearchDetectionResult>, ITextSearchTrigger
{
    private readonly IRecognitionEngineProvider engineProvider;
    private readonly SwitchableTextEvaluatorViewModel textEvaluator = new();

    public TextSearchTrigger(IWindowSelector windowSelector, IWindowImageCapture imageCapture, IComplexPositionModel windowRegion, IRecognitionEngineProvider engineProvider) : base(windowSelector, imageCapture, windowRegion)
    {
        this.engineProvider = engineProvider;
        textEvaluator.AddTo(Anchors);
    }

    public string EngineId { get; set; }

    public IRecognitionEngine RecognitionEngine => engineProvider.TryResolveById(EngineId, out var engine) ? engine : null;

    public ISwitchableTextEvaluatorViewModel TextEvaluator => textEvaluator;

    public string SourceText => textEvaluator.Text;

    public double ScaleFactor { get; set; } = 1;

    public bool IncludeTextSegments { get; set; }

    public bool IncludeCharacterData { get; set; }

    public bool InvertImage { get; set; }

    public bool ThresholdImage { get; set; }

    public string TargetText
    {
        get => textEvaluator.Expression;
        set => textEvaluator.Expression = value;
    }

    public TextEvaluatorType EvaluatorType
    {
        get => textEvaluator.EvaluatorType;
        set => textEvaluator.EvaluatorType = value;
    }

    public bool IgnoreCase
    {
        get => textEvaluator.IgnoreCase;
        set => textEvaluator.IgnoreCase = value;
    }

    protected override ITextSearchDetectionResult Detect(Image<Bgr, byte> image, Image<Bgr, byte> output, CancellationToken cancellationToken)
    {
        var engine = RecognitionEngine ?? throw new InvalidOperationException($"No text recognition engine is known as {EngineId}");
        using var gray = image.Convert<Gray, byte>();
        var scale = ScaleFactor > 0 ? ScaleFactor : 1;
        using var scaled = scale == 1 ? gray.Clone() : gray.Resize(scale, Inter.Linear);
        if (InvertImage)
        {
            CvInvoke.BitwiseNot(scaled, scaled);
        }

        if (ThresholdImage)
        {
            CvInvoke.Threshold(scaled, scaled, 0, 255, ThresholdType.Binary | ThresholdType.Otsu);
        }

        var recognized = engine.Recognize(scaled, IncludeTextSegments || IncludeCharacterData);
        // Segment regions come back in the scaled image: map them to the searched region.
        var segments = recognized.Characters.IsDefault
            ? ImmutableArray<RecognizedTextSegment>.Empty
            : recognized.Characters.Select(x => x with
            {
                Region = Rectangle.Round(new RectangleF((float)(x.Region.X / scale), (float)(x.Region.Y / scale), (float)(x.Region.Width / scale), (float)(x.Region.Height / scale)))
            }).ToImmutableArray();
        textEvaluator.Text = recognized.Text;
        var isMatch = textEvaluator.IsMatch;
        var bounds = segments.IsEmpty ? new Rectangle(Point.Empty, image.Size) : segments.Select(x => x.Region).Aggregate(Rectangle.Union);
        if (isMatch)
        {
            DrawBounds(output, bounds);
        }

        return new TextSearchDetectionResult
        {
            Text = recognized.Text,
            Segments = IncludeTextSegments ? segments : ImmutableArray<RecognizedTextSegment>.Empty,
            Bounds = isMatch ? bounds : null,
            SuccessState = new Annotated<bool?>(isMatch, $"Recognized '{recognized.Text}'"),
        };
    }

    protected override void VisitLoad(TextSearchTriggerProperties source)
    {
        base.VisitLoad(source);
        EngineId = source.EngineId;
        TargetText = source.TargetText;
        IgnoreCase = source.IgnoreCase;
        EvaluatorType = source.EvaluatorType;
        InvertImage = source.InvertImage;
        ThresholdImage = source.ThresholdImage;
        IncludeTextSegments = source.IncludeTextSegments;
        IncludeCharacterData = source.IncludeCharacterData;
        ScaleFactor = source.ScaleFactor > 0 ? source.ScaleFactor : 1;
    }

    protected override void VisitSave(TextSearchTriggerProperties target)
    {
        base.VisitSave(target);
        target.EngineId = EngineId;
        target.TargetText = TargetText;
        target.IgnoreCase = IgnoreCase;
        target.EvaluatorType = EvaluatorType;
        target.InvertImage = InvertImage;
        target.ThresholdImage = ThresholdImage;
        target.IncludeTextSegments = IncludeTextSegments;
        target.IncludeCharacterData = IncludeCharacterData;
        target.ScaleFactor = ScaleFactor;
    }
}

/// <summary>
/// The recognized text of a text search, with its words when asked for.
/// </summary>
internal sealed record TextSearchDetectionResult : ITextSearchDetectionResult
{
    public ImmutableArray<RecognizedTextSegment> Segments { get; init; }

    public string Text { get; init; }

    public Rectangle? Bounds { get; init; }

    public bool? Success => SuccessState?.Value;

    public Annotated<bool?> SuccessState { get; init; }
}
