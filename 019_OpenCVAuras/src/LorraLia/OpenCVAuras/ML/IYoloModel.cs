/*
 * Declares a disposable YOLO model wrapper built on an ONNX Runtime InferenceSession. Inference
 * returns named ONNX values, the same type that IYoloOutputParser.Parse consumes. Predict accepts
 * either an Emgu BGR image or a prepared float tensor with its image size. Confidence and overlap
 * thresholds stay settable, while the model's description, size and type are read-only.
 */
using System.Collections.Generic;
using System.Drawing;
using Emgu.CV;
using Emgu.CV.Structure;
using LorraLia.OpenCVAuras.ML.Yolo;
using Microsoft.ML.OnnxRuntime;
using Microsoft.ML.OnnxRuntime.Tensors;

namespace LorraLia.OpenCVAuras.ML
{
    public interface IYoloModel : System.IDisposable
    {
        InferenceSession InferenceSession { get; }
        YoloModelDescription Description { get; }
        System.Drawing.Size ModelSize { get; }
        float ConfidenceThreshold { get; set; }
        float OverlapThreshold { get; set; }
        YoloModelType ModelType { get; }
        IYoloOutputParser OutputParser { get; }
        IReadOnlyCollection<NamedOnnxValue> Inference(DenseTensor<float> imageTensor, System.Drawing.Size imageSize);
        IReadOnlyList<YoloClassification> Classify(Image<Bgr, byte> image);
        IReadOnlyList<YoloPrediction> Predict(Image<Bgr, byte> image, MLMaskProcessingType maskProcessingType);
        IReadOnlyList<YoloPrediction> Predict(DenseTensor<float> imageTensor, System.Drawing.Size imageSize, MLMaskProcessingType maskProcessingType);
    }
}
