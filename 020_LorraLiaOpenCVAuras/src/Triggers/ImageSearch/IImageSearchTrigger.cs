/*
 * Contracts for a capture trigger that searches captured frames for a template image, reporting
 * template matches and a similarity score.
 */
using System.Drawing;
using LorraLia.OpenCVAuras.Triggers.ImageSearch;
using LorraLia.OpenCVAuras.Triggers.WindowCapture;
using System;
using System.Collections.Immutable;
using System.ComponentModel;

namespace LorraLia.OpenCVAuras.Triggers.ImageSearch;

public interface IImageSearchDetectionResult : ICaptureTriggerDetectionResult
{
    ImmutableArray<TemplateMatchResult> TemplateMatches { get; init; }
    
    double Similarity { get; init; }
}

public interface IImageSearchTrigger : IWindowCaptureTrigger<IImageSearchDetectionResult>
{
    double Similarity { get; }
    
    double SimilarityThreshold { get; set; }
    
    /// <summary>
    /// Hidden from property browsers; its location data is also available through Bounds.
    /// </summary>
    [Obsolete("Left for compatibility reasons with older bindings. Replaced with Bounds")]
    [Browsable(false)]
    Rectangle LastSeenImageLocation { get; }

    void LoadTemplateFromImage(Image image);
}
