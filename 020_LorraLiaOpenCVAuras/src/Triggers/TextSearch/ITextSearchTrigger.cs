/*
 * Contracts for a capture trigger that recognizes text in captured frames through a chosen engine
 * and evaluates it against target text. Engine id, scaling, inversion, thresholding, case handling
 * and the evaluator type configure recognition. Results carry the recognized text and, optionally,
 * its segments.
 */
using LorraLia.OpenCVAuras.Triggers.TextSearch;
using LorraLia.OpenCVAuras.Triggers.WindowCapture;
using System.Collections.Immutable;
using LorraLia.OpenCVAuras.Services;
using TordaLor.Modularity;
using TordaLor.Scaffolding;
using TordaLor.UI.Evaluators;

namespace LorraLia.OpenCVAuras.Triggers.TextSearch;

public interface ITextSearchDetectionResult : ICaptureTriggerDetectionResult
{
    ImmutableArray<RecognizedTextSegment> Segments { get; init; }
    
    string Text { get; init; }
}

public interface ITextSearchTrigger : IWindowCaptureTrigger<ITextSearchDetectionResult>
{
    /// <summary>
    /// The engine is chosen by this id; RecognitionEngine is read-only.
    /// </summary>
    string EngineId { get; set; }
    
    IRecognitionEngine RecognitionEngine { get; }

    ISwitchableTextEvaluatorViewModel TextEvaluator { get; }
    
    string SourceText { get; }
    
    double ScaleFactor { get; set; }
    
    bool IncludeTextSegments { get; set; }
    
    bool InvertImage { get; set; }
    
    bool ThresholdImage { get; set; }
    
    string? TargetText { get; set; }
    
    TordaLor.Evaluators.TextEvaluatorType EvaluatorType { get; set; }
    
    bool IgnoreCase { get; set; }
}
