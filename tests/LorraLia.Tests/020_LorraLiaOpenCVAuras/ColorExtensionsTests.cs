using System.Drawing;
using Emgu.CV.Structure;
using LorraLia.OpenCVAuras.Scaffolding;
using Xunit;

namespace LorraLia.Tests.OpenCVAuras
{
    /// <summary>
    /// Colour conversions run OpenCV through OpenCvSharp's native runtime, which loads on Linux x86-64 only. The
    /// calls name their type arguments, so that the overloads taking WPF colours are not candidates.
    /// </summary>
    public class ColorExtensionsTests
    {
        [Theory]
        [InlineData(0, 255, 0, 0)]
        [InlineData(60, 0, 255, 0)]
        [InlineData(120, 0, 0, 255)]
        public void HsvWithOpenCvHueRangeConvertsToOpaqueWinColorNative(double hue, int red, int green, int blue)
        {
            var color = ColorExtensions.ToWinColor<Hsv>(new Hsv(hue, 255, 255));

            Assert.Equal(Color.FromArgb(255, red, green, blue), color);
        }

        [Fact]
        public void BgrConvertsToHsvNative()
        {
            var hsv = ColorExtensions.ToColor<Bgr, Hsv>(new Bgr(0, 255, 0));

            Assert.Equal(new Hsv(60, 255, 255), hsv);
        }
    }
}
