/*
 * Extends the capture result contract with immutable arrays of Yolo predictions and
 * classifications, both assignable only during object initialization.
 */
using System.Collections.Immutable;
using LorraLia.OpenCVAuras.ML.Yolo;
using LorraLia.OpenCVAuras.Triggers.WindowCapture;
using Emgu.CV;
using Emgu.CV.Structure;

namespace LorraLia.OpenCVAuras.Triggers.MLSearch;

public interface IMLSearchTriggerResult : ICaptureTriggerResult
{
    ImmutableArray<YoloPrediction> Predictions { get; init; }
    ImmutableArray<YoloClassification> Classifications { get; init; }
}
