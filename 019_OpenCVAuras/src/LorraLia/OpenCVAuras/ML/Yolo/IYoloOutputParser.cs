/*
 * Declares the step that turns raw ONNX outputs into predictions, given image size, model
 * description and mask processing mode.
 */
using System.Collections.Generic;
using System.Drawing;
using Microsoft.ML.OnnxRuntime;

namespace LorraLia.OpenCVAuras.ML.Yolo
{
    public interface IYoloOutputParser
    {
        IReadOnlyList<YoloPrediction> Parse(
            IReadOnlyCollection<NamedOnnxValue> outputs,
            System.Drawing.Size imageSize,
            YoloModelDescription model,
            MLMaskProcessingType maskProcessingType);
    }
}
