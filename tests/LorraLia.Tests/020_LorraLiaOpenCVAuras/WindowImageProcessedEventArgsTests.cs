using System.Drawing;
using System.Numerics;
using LorraLia.OpenCVAuras.Triggers.WindowCapture;
using LorraLia.Shared.Model;
using Xunit;

namespace LorraLia.Tests.OpenCVAuras
{
    public class WindowImageProcessedEventArgsTests
    {
        private static readonly WindowImageProcessedEventArgs<WindowCaptureTriggerResult> Args = new(new ViewportTransformationMatrices
        {
            WorldToScreen = Matrix3x2.CreateScale(2) * Matrix3x2.CreateTranslation(100, 50),
            WorldToWindow = Matrix3x2.CreateScale(2),
        });

        [Theory]
        [InlineData(RegionAnchorType.Center, 130, 80)]
        [InlineData(RegionAnchorType.TopLeft, 120, 70)]
        [InlineData(RegionAnchorType.BottomRight, 140, 90)]
        [InlineData(RegionAnchorType.Left, 120, 80)]
        public void ToScreenPointMapsAnchorOfDetectedRegionToScreen(RegionAnchorType anchor, int x, int y)
        {
            Assert.Equal(new System.Drawing.Point(x, y), Args.ToScreenPoint(new Rectangle(10, 10, 10, 10), anchor));
        }

        [Fact]
        public void ToScreenAndToWindowUseTheirOwnTransforms()
        {
            var detected = new SixLabors.ImageSharp.Rectangle(10, 10, 10, 10);

            Assert.Equal(new Rectangle(120, 70, 20, 20), Args.ToScreen(detected));
            Assert.Equal(new Rectangle(20, 20, 20, 20), Args.ToWindow(detected));
        }
    }
}
