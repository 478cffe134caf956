/*
 * Contract for a loaded YOLO ONNX model. It exposes the raw model bytes, the ONNX Runtime session,
 * the parsed description, the model input size, and confidence and overlap thresholds that callers
 * can change. Inference runs on an image or a prepared tensor and returns raw outputs,
 * classifications, or predictions shaped by the model's output parser.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using LorraLia.OpenCVAuras.ML.Yolo;
using Emgu.CV;
using Emgu.CV.Structure;
using Microsoft.ML.OnnxRuntime;
using Microsoft.ML.OnnxRuntime.Tensors;

namespace LorraLia.OpenCVAuras.ML;

public interface IYoloModel : IDisposable
{
    IReadOnlyList<byte> ModelData { get; }
    
    InferenceSession InferenceSession { get; }
    
    YoloModelDescription Description { get; }
    
    Size ModelSize { get; }
    
    float ConfidenceThreshold { get; set; }
    
    float OverlapThreshold { get; set; }
    
    IYoloOutputParser OutputParser { get; }

    IReadOnlyCollection<NamedOnnxValue> Inference(
        DenseTensor<float> imageTensor, 
        Size imageSize);
    
    IReadOnlyList<YoloClassification> Classify(Image<Bgr, byte> image);

    IReadOnlyList<YoloPrediction> Predict(
        Image<Bgr, byte> image, 
        MLMaskProcessingType maskProcessingType);

    IReadOnlyList<YoloPrediction> Predict(
        DenseTensor<float> imageTensor, 
        Size imageSize,
        MLMaskProcessingType maskProcessingType);
}
