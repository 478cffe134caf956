/*
 * Turns raw named ONNX outputs into predictions for a given image size, model description and mask
 * mode.
 */
using System.Collections.Generic;
using System.Drawing;
using LorraLia.OpenCVAuras.ML;
using Microsoft.ML.OnnxRuntime;

namespace LorraLia.OpenCVAuras.ML.Yolo;

public interface IYoloOutputParser
{
    IReadOnlyList<YoloPrediction> Parse(
        IReadOnlyCollection<NamedOnnxValue> outputs,
        Size imageSize,
        YoloModelDescription model, 
        MLMaskProcessingType maskProcessingType);
}
