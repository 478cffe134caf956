/*
 * Declares the contract for a disposable YOLO model backed by an ONNX Runtime session. It exposes
 * the session, the model description, the input size and an output parser. It offers raw
 * inference, classification and prediction, taking either an Emgu BGR image or a prepared float
 * tensor with its image size.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Emgu.CV;
using Emgu.CV.Structure;
using LorraLia.OpenCVAuras.ML.Yolo;
using Microsoft.ML.OnnxRuntime;
using Microsoft.ML.OnnxRuntime.Tensors;

namespace LorraLia.OpenCVAuras.ML
{
    public interface IMLModel : IDisposable
    {
        InferenceSession InferenceSession { get; }

        YoloModelDescription Description { get; }

        Size ModelSize { get; }
        
        /// <summary>
        /// This and the overlap threshold have setters, so callers can change them on an existing
        /// instance.
        /// </summary>
        float ConfidenceThreshold { get; set; }
        
        float OverlapThreshold { get; set; }

        YoloModelType ModelType { get; }

        IYoloOutputParser OutputParser { get; }
        
        IReadOnlyCollection<NamedOnnxValue> Inference(DenseTensor<float> imageTensor, Size imageSize);

        IReadOnlyList<YoloClassification> Classify(Image<Bgr, byte> image);

        IReadOnlyList<YoloPrediction> Predict(Emgu.CV.Image<Emgu.CV.Structure.Bgr, byte> image, MLMaskProcessingType maskProcessingType);

        IReadOnlyList<YoloPrediction> Predict(DenseTensor<float> imageTensor, Size imageSize, MLMaskProcessingType maskProcessingType);
    }
}
