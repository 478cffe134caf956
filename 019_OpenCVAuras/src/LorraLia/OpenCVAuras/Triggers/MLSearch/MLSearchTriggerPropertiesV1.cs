/*
 * First-version ML-search settings: a model path and class name, similarity and overlap
 * thresholds, an execution provider, mask handling, and two thread-count values.
 */
using System;
using LorraLia.OpenCVAuras.ML;
using LorraLia.OpenCVAuras.Triggers.WindowCapture;

namespace LorraLia.OpenCVAuras.Triggers.MLSearch;

public record MLSearchTriggerPropertiesV1 : WindowCaptureTriggerProperties
{
    public string MLModelPath { get; set; }
    
    public string MLClassName { get; set; }
    
    /// <summary>
    /// Unlike the image-search settings, neither threshold has an initializer, so both start at 0.
    /// </summary>
    public double SimilarityThreshold { get; set; }
    
    public double OverlapThreshold { get; set; }
    
    public MLExecutionProvider ExecutionProvider { get; set; }
    
    public MLMaskProcessingType MaskProcessingType { get; set; }
    
    public int InterOpNumThreads { get; set; }
    
    public int IntraOpNumThreads { get; set; }
    
    public override int Version
    {
        get => 1;
        // The empty setter drops any assigned value, so Version always reads 1.
        set { }
    }

    public override string ToString() => $"[{GetType().Name}] {MLModelPath}";
}
