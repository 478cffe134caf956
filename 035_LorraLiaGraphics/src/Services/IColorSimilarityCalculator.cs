/*
 * Defines a contract that compares two WPF colors and returns their similarity as a percentage.
 */
using System.Windows.Media;

namespace LorraLia.Graphics.Services;

public interface IColorSimilarityCalculator
{
    double CalculateSimilarityPercent(Color color1, Color color2);
}
