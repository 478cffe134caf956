/*
 * Holds color-search trigger settings on top of the window-capture settings: an accepted
 * similarity range, a comparison method and granularity, and the color to find.
 */
using SixLabors.ImageSharp;
using LorraLia.OpenCVAuras.Triggers.WindowCapture;

namespace LorraLia.OpenCVAuras.Triggers.ColorSearch;

public record ColorSearchTriggerPropertiesV2 : WindowCaptureTriggerProperties
{
    public double MinSimilarityThreshold { get; set; } = 90;
    
    public double MaxSimilarityThreshold { get; set; } = 100;

    public ColorSimilarityMethod SimilarityMethod { get; set; }
    
    public ColorComparisonGranularity ColorComparisonGranularity { get; set; }
    
    /// <summary>
    /// TargetColor is read and written through a custom JSON converter instead of the default one.
    /// </summary>
    [Newtonsoft.Json.JsonConverter(typeof(LorraLia.OpenCVAuras.Scaffolding.ImageSharpColorJsonConverter))]
    public Color TargetColor { get; set; }
    public override int Version
    {
        get => 3;
        // The empty setter drops any assigned value, so Version always reads 3.
        set { }
    }

    public override string ToString() => $"[{GetType().Name}] Color: {TargetColor}";
}
