using System.Drawing;
using Emgu.CV;
using Emgu.CV.CvEnum;
using Emgu.CV.Structure;
using LorraLia.OpenCVAuras.Triggers.ColorSearch;

namespace LorraLia.OpenCVAuras.Services;

/// <summary>
/// The colour search of the colour trigger and node: the image is sampled at the granularity (the average of the
/// whole area, each pixel, or the averages of pixel blocks) and the sample most similar to the target wins.
/// </summary>
internal static class ColorMatcher
{
    public static (double Similarity, Bgr Color, Rectangle Bounds) FindMostSimilar(Image<Bgr, byte> image, Bgr target, ColorSimilarityMethod method, ColorComparisonGranularity granularity)
    {
        var blockSize = granularity switch
        {
            ColorComparisonGranularity.EntireArea => image.Size,
            ColorComparisonGranularity.IndividualPixel => new Size(1, 1),
            ColorComparisonGranularity.AverageBlock2By2 => new Size(2, 2),
            ColorComparisonGranularity.AverageBlock4By4 => new Size(4, 4),
            ColorComparisonGranularity.AverageBlock4By8 => new Size(4, 8),
            ColorComparisonGranularity.AverageBlock8By4 => new Size(8, 4),
            ColorComparisonGranularity.AverageBlock8By8 => new Size(8, 8),
            ColorComparisonGranularity.AverageBlock16By16 => new Size(16, 16),
            ColorComparisonGranularity.AverageBlock32By32 => new Size(32, 32),
            _ => throw new ArgumentOutOfRangeException(nameof(granularity), granularity, "Unknown granularity")
        };

        // Each pixel of the sampled image is the average colour of one block of the image.
        var blocks = new Size((image.Width + blockSize.Width - 1) / blockSize.Width, (image.Height + blockSize.Height - 1) / blockSize.Height);
        using var sampled = new Image<Bgr, byte>(blocks);
        CvInvoke.Resize(image, sampled, blocks, interpolation: Inter.Area);
        var pixels = sampled.Bytes;

        var bestSimilarity = double.MinValue;
        var bestIndex = 0;
        for (var index = 0; index < blocks.Width * blocks.Height; index++)
        {
            var similarity = ColorSimilarityCalculator.CalculateSimilarityPercent(method, new Bgr(pixels[index * 3], pixels[index * 3 + 1], pixels[index * 3 + 2]), target);
            if (similarity > bestSimilarity)
            {
                bestSimilarity = similarity;
                bestIndex = index;
            }
        }

        var bounds = Rectangle.Intersect(
            new Rectangle(bestIndex % blocks.Width * blockSize.Width, bestIndex / blocks.Width * blockSize.Height, blockSize.Width, blockSize.Height),
            new Rectangle(Point.Empty, image.Size));
        return (bestSimilarity, new Bgr(pixels[bestIndex * 3], pixels[bestIndex * 3 + 1], pixels[bestIndex * 3 + 2]), bounds);
    }
}
