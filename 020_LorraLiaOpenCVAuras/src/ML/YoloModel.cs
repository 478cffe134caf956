using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text.RegularExpressions;
using Emgu.CV;
using Emgu.CV.Structure;
using LorraLia.OpenCVAuras.ML.Yolo;
using Microsoft.ML.OnnxRuntime;
using Microsoft.ML.OnnxRuntime.Tensors;

namespace LorraLia.OpenCVAuras.ML;

/// <summary>
/// A YOLO model in ONNX form (as Ultralytics exports it) run by ONNX Runtime. Its description comes from the
/// model's metadata (task, names, imgsz, author, description, version) and, where that is silent, from its input
/// and output shapes. Images are stretched to the model's input size, RGB scaled to 0..1.
/// </summary>
public sealed class YoloModel : IYoloModel, IMLModel
{
    private static readonly Color[] LabelColors = { Color.Red, Color.Lime, Color.Blue, Color.Yellow, Color.Cyan, Color.Magenta, Color.Orange, Color.Purple };

    private readonly byte[] modelData;

    public YoloModel(byte[] modelData, SessionOptions sessionOptions = null)
    {
        this.modelData = modelData;
        InferenceSession = sessionOptions == null ? new InferenceSession(modelData) : new InferenceSession(modelData, sessionOptions);
        Description = Describe(InferenceSession);
        ConfidenceThreshold = Description.Confidence;
        OverlapThreshold = Description.Overlap;
        OutputParser = new YoloOutputParser();
    }

    /// <summary>
    /// The model run on the execution provider chosen, with the thread counts given (0 lets ONNX Runtime choose).
    /// </summary>
    public static YoloModel Load(byte[] modelData, MLExecutionProvider executionProvider, int interOpNumThreads, int intraOpNumThreads)
    {
        using var options = new SessionOptions { InterOpNumThreads = interOpNumThreads, IntraOpNumThreads = intraOpNumThreads };
        switch (executionProvider)
        {
            case MLExecutionProvider.Cuda:
                options.AppendExecutionProvider_CUDA();
                break;
            case MLExecutionProvider.TensorRt:
                options.AppendExecutionProvider_Tensorrt();
                break;
            case MLExecutionProvider.DirectML:
                throw new NotSupportedException("DirectML needs the DirectML build of ONNX Runtime, which the program does not ship");
        }

        return new YoloModel(modelData, options);
    }

    public IReadOnlyList<byte> ModelData => modelData;

    public InferenceSession InferenceSession { get; }

    public YoloModelDescription Description { get; }

    public Size ModelSize => Description.Size;

    public YoloModelType ModelType => Description.ModelType;

    public float ConfidenceThreshold { get; set; }

    public float OverlapThreshold { get; set; }

    public IYoloOutputParser OutputParser { get; }

    public IReadOnlyCollection<NamedOnnxValue> Inference(DenseTensor<float> imageTensor, Size imageSize)
    {
        var input = NamedOnnxValue.CreateFromTensor(InferenceSession.InputNames[0], imageTensor);
        using var results = InferenceSession.Run(new[] { input });
        // The results own native buffers: their tensors are copied before the results are released.
        return results.Select(x => NamedOnnxValue.CreateFromTensor(x.Name, x.AsTensor<float>().ToDenseTensor())).ToArray();
    }

    public IReadOnlyList<YoloClassification> Classify(Image<Bgr, byte> image)
    {
        var outputs = Inference(ToTensor(image), image.Size);
        var scores = outputs.First().AsTensor<float>();
        return Enumerable.Range(0, (int)scores.Length)
            .Select(x => new YoloClassification { Score = scores.GetValue(x), Label = LabelOf(Description, x), ClassIdx = x })
            .OrderByDescending(x => x.Score)
            .ToArray();
    }

    public IReadOnlyList<YoloPrediction> Predict(Image<Bgr, byte> image, MLMaskProcessingType maskProcessingType)
    {
        return Predict(ToTensor(image), image.Size, maskProcessingType);
    }

    public IReadOnlyList<YoloPrediction> Predict(DenseTensor<float> imageTensor, Size imageSize, MLMaskProcessingType maskProcessingType)
    {
        var outputs = Inference(imageTensor, imageSize);
        return OutputParser.Parse(outputs, imageSize, Description with { Confidence = ConfidenceThreshold, Overlap = OverlapThreshold }, maskProcessingType);
    }

    public void Dispose()
    {
        InferenceSession.Dispose();
    }

    internal static YoloLabel LabelOf(YoloModelDescription description, int classIdx)
    {
        return description.Labels != null && classIdx < description.Labels.Count
            ? description.Labels[classIdx]
            : new YoloLabel { Id = classIdx, Name = classIdx.ToString(), Color = LabelColors[classIdx % LabelColors.Length] };
    }

    /// <summary>
    /// The image stretched to the model's size as a [1, 3, height, width] tensor of RGB values in 0..1.
    /// </summary>
    private DenseTensor<float> ToTensor(Image<Bgr, byte> image)
    {
        using var resized = new Image<Bgr, byte>(ModelSize);
        CvInvoke.Resize(image, resized, ModelSize);
        var pixels = resized.Bytes;
        var tensor = new DenseTensor<float>(new[] { 1, 3, ModelSize.Height, ModelSize.Width });
        for (var y = 0; y < ModelSize.Height; y++)
        for (var x = 0; x < ModelSize.Width; x++)
        {
            var offset = (y * ModelSize.Width + x) * 3;
            tensor[0, 0, y, x] = pixels[offset + 2] / 255f;
            tensor[0, 1, y, x] = pixels[offset + 1] / 255f;
            tensor[0, 2, y, x] = pixels[offset] / 255f;
        }

        return tensor;
    }

    private static YoloModelDescription Describe(InferenceSession session)
    {
        var metadata = session.ModelMetadata.CustomMetadataMap;
        string Read(string key) => metadata.TryGetValue(key, out var value) ? value : null;

        var inputShape = session.InputMetadata.Values.First().Dimensions;
        var imageSize = Regex.Matches(Read("imgsz") ?? string.Empty, @"\d+").Select(x => int.Parse(x.Value)).ToArray();
        var size = imageSize.Length == 2 ? new Size(imageSize[1], imageSize[0]) : new Size(inputShape[3], inputShape[2]);
        var labels = Regex.Matches(Read("names") ?? string.Empty, @"(\d+)\s*:\s*['""]([^'""]*)['""]")
            .Select(x => int.Parse(x.Groups[1].Value))
            .Zip(Regex.Matches(Read("names") ?? string.Empty, @"(\d+)\s*:\s*['""]([^'""]*)['""]").Select(x => x.Groups[2].Value))
            .Select(x => new YoloLabel { Id = x.First, Name = x.Second, Kind = YoloLabelKind.Generic, Color = LabelColors[x.First % LabelColors.Length] })
            .ToList();
        var outputShape = session.OutputMetadata.Values.First().Dimensions;
        return new YoloModelDescription
        {
            Author = Read("author"),
            Description = Read("description"),
            ModelType = Read("task") switch
            {
                "detect" => YoloModelType.ObjectDetection,
                "segment" => YoloModelType.Segmentation,
                "classify" => YoloModelType.Classification,
                "pose" => YoloModelType.PoseDetection,
                _ => outputShape.Length == 2 ? YoloModelType.Classification : YoloModelType.ObjectDetection
            },
            Version = int.TryParse(Regex.Match(Read("version") ?? string.Empty, @"\d+").Value, out var version) ? version : 0,
            Size = size,
            Dimensions = outputShape.Length > 1 ? outputShape[1] : 0,
            Confidence = 0.25f,
            Overlap = 0.45f,
            Outputs = session.OutputNames.ToArray(),
            Labels = labels,
        };
    }
}
