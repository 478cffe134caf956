/*
 * Second-version image-search settings: the template image is held as a named resource reference
 * instead of raw bytes, with similarity and overlap thresholds that both default to 90 and a
 * switch to include all matches.
 */
using System;
using TordaLor.Modularity;
using SixLabors.ImageSharp;
using LorraLia.OpenCVAuras.Triggers.WindowCapture;
using Newtonsoft.Json;

namespace LorraLia.OpenCVAuras.Triggers.ImageSearch;

public record ImageSearchTriggerPropertiesV2 : WindowCaptureTriggerProperties
{
    public double SimilarityThreshold { get; set; } = 90;

    public double OverlapThreshold { get; set; } = 90;
    
    public bool IncludeAllMatches { get; set; }

    public Size ImageSize { get; set; }

    public BinaryResourceRef ImageData { get; set; }

    public override int Version
    {
        get => 2;
        set { }
    }

    public override string ToString() => $"[{GetType().Name}] Image Size: {ImageSize}, #Bytes: {ImageData?.Name}";
}
