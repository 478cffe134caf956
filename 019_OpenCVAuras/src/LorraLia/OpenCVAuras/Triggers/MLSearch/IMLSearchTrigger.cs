/*
 * Declares a window-capture trigger backed by a YOLO model. It is configured by model data,
 * similarity and overlap thresholds, ONNX thread counts and an execution provider, and it exposes
 * its predictions and classifications as immutable arrays, as does each result.
 */
using System.Collections.Immutable;
using LorraLia.OpenCVAuras.ML;
using LorraLia.OpenCVAuras.ML.Yolo;
using LorraLia.OpenCVAuras.Triggers.WindowCapture;

namespace LorraLia.OpenCVAuras.Triggers.MLSearch;

public interface IMLSearchTrigger : IWindowCaptureTrigger<IMLSearchTriggerResult>
{
    MLModelData MLModelData { get; set; }

    double SimilarityThreshold { get; set; }

    double OverlapThreshold { get; set; }

    int InterOpNumThreads { get; set; }

    int IntraOpNumThreads { get; set; }

    ImmutableArray<YoloPrediction> Predictions { get; }

    ImmutableArray<YoloClassification> Classifications { get; }

    MLExecutionProvider ExecutionProvider { get; set; }

    IYoloModel YoloModel { get; }
}

public interface IMLSearchTriggerResult : ICaptureTriggerResult
{
    ImmutableArray<YoloClassification> Classifications { get; init; }

    ImmutableArray<YoloPrediction> Predictions { get; init; }
}
