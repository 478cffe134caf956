/*
 * Contracts for a capture trigger that runs a YOLO model on captured frames. Each detection result
 * carries both classification and prediction arrays, and the trigger also exposes its latest ones.
 * It exposes the model, its thresholds, execution provider and thread counts, and toggles for
 * drawing boxes, labels and masks on screen.
 */
using System.Collections.Immutable;
using LorraLia.OpenCVAuras.Triggers.MLSearch;
using LorraLia.OpenCVAuras.Triggers.WindowCapture;
using LorraLia.OpenCVAuras.ML;
using LorraLia.OpenCVAuras.ML.Yolo;
using LorraLia.Shared;
using LorraLia.Shared.Model;
using TordaLor.Common;
using TordaLor.Modularity;
using TordaLor.Scaffolding;
using LorraLia.Shared.Services;
using Emgu.CV;
using Emgu.CV.CvEnum;
using Emgu.CV.Structure;
using Microsoft.ML.OnnxRuntime;

namespace LorraLia.OpenCVAuras.Triggers.MLSearch;

public interface IMLSearchDetectionResult : ICaptureTriggerDetectionResult
{
    ImmutableArray<YoloClassification> Classifications { get; init; }
    
    ImmutableArray<YoloPrediction> Predictions { get; init; }
}

public interface IMLSearchTrigger : IWindowCaptureTrigger<IMLSearchDetectionResult>
{
    BinaryResourceRef MLModelData { get; set; }

    double Confidence { get; }
    
    double ConfidenceThreshold { get; set; }

    double OverlapThreshold { get; set; }

    int InterOpNumThreads { get; set; }

    int IntraOpNumThreads { get; set; }
    
    ImmutableArray<YoloPrediction> Predictions { get; }
    
    ImmutableArray<YoloClassification> Classifications { get; }

    MLExecutionProvider ExecutionProvider { get; set; }
    
    /// <summary>
    /// Nullable, so callers must check for a missing model before running anything on it.
    /// </summary>
    IYoloModel? YoloModel { get; }
    
    bool OnScreenDrawBoundingBoxes { get; set; }
    
    bool OnScreenDrawLabels { get; set; }
    
    bool OnScreenDrawMasks { get; set; }

    void LoadModelFromBytes(byte[] modelData);
}
