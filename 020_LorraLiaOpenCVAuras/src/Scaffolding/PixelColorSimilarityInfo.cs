/*
 * Records a sampled pixel's location and Bgr color together with a similarity percentage, and
 * formats all three for display.
 */
using System.Drawing;
using Emgu.CV.Structure;

namespace LorraLia.OpenCVAuras.Scaffolding;

public readonly record struct PixelColorSimilarityInfo
{
    public required Bgr Color {get; init; }
        
    public required Point Location {get; init; }

    public required double SimilarityPercentage { get; init; }

    public override string ToString()
    {
        return $"Location {Location}, Color: {Color}, Similarity: {SimilarityPercentage}";
    }
}
