/*
 * First-version image-search settings, which keep the template image both as a file path and as
 * inline bytes along with its size.
 */
using System;
using SixLabors.ImageSharp;
using LorraLia.OpenCVAuras.Triggers.WindowCapture;

namespace LorraLia.OpenCVAuras.Triggers.ImageSearch;

public record ImageSearchTriggerPropertiesV1 : WindowCaptureTriggerProperties
{
    public string ImageFilePath { get; set; }
    
    public double SimilarityThreshold { get; set; } = 90;
    
    public byte[] ImageData { get; set; }
    
    public Size ImageSize { get; set; }

    public override int Version
    {
        get => 1;
        set { }
    }

    /// <summary>
    /// When ImageData is null, ?.Length prints nothing instead of throwing.
    /// </summary>
    public override string ToString() => $"[{GetType().Name}] Image Size: {ImageSize}, #Bytes: {ImageData?.Length}";
}
