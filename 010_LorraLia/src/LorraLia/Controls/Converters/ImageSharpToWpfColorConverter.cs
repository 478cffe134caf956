/*
 * Converter from ImageSharp colors to WPF media colors, built on a lambda-based converter base and
 * exposed through one shared instance.
 */
using TordaLor.Converters;
using SData = System.Windows.Media;
using ImageSharp = SixLabors.ImageSharp;

namespace LorraLia.Controls.Converters;

public sealed partial class ImageSharpToWpfColorConverter : LambdaConverterBase<ImageSharp.Color, SData.Color>
{
    public static ImageSharpToWpfColorConverter Instance { get; } = new();
}
