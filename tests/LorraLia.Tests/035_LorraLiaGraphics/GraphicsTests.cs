using System;
using System.Drawing;
using System.Linq;
using System.Numerics;
using Emgu.CV;
using Emgu.CV.Structure;
using LorraLia.Graphics.ImageEffects;
using LorraLia.Graphics.Scaffolding;
using Xunit;

namespace LorraLia.Tests.Graphics
{
    /// <summary>
    /// Tests whose name ends in Native run OpenCV through OpenCvSharp's native runtime, which loads on
    /// Linux x86-64 only.
    /// </summary>
    public class GraphicsTests
    {
        [Theory]
        [InlineData(ResizeImageMethod.Stretch, 0.5f, 0.8f, 0f, 0f)]
        [InlineData(ResizeImageMethod.Fit, 0.5f, 0.5f, 0f, 15f)]
        [InlineData(ResizeImageMethod.Fill, 0.8f, 0.8f, -30f, 0f)]
        [InlineData(ResizeImageMethod.Letterbox, 0.5f, 0.5f, 0f, 15f)]
        [InlineData(ResizeImageMethod.Original, 1f, 1f, -50f, -10f)]
        public void CalculateTransformationMapsOriginalSizeToTarget(ResizeImageMethod method, float scaleX, float scaleY, float offsetX, float offsetY)
        {
            var transformation = method.CalculateTransformation(new Size(200, 100), new Size(100, 80));

            Assert.Equal(new Vector2(200 * scaleX + offsetX, 100 * scaleY + offsetY), Vector2.Transform(new Vector2(200, 100), transformation));
        }

        [Fact]
        public void DrawImageStretchesOverTheWholeCanvasNative()
        {
            using var image = new Image<Gray, byte>(2, 2);
            image.SetValue(new Gray(200));
            using var canvas = new Image<Gray, byte>(8, 4);

            canvas.DrawImage(image);

            Assert.Empty(canvas.FindPixels(new Gray(0)));
        }

        [Fact]
        public void ReplacePixelsChangesOnlyPixelsWithinTheRangeNative()
        {
            using var image = new Image<Bgr, byte>(3, 1);
            image[0, 0] = new Bgr(10, 10, 10);
            image[0, 1] = new Bgr(20, 20, 20);
            image[0, 2] = new Bgr(30, 30, 30);

            image.ReplacePixels(new Bgr(255, 0, 0), new Bgr(15, 15, 15), new Bgr(25, 25, 25));

            Assert.Equal(new[] { new System.Drawing.Point(1, 0) }, image.FindPixels(new Bgr(255, 0, 0)));
            Assert.Equal(new Bgr(10, 10, 10), image[0, 0]);
        }

        [Fact]
        public void PreparePolygonMaskOutlinesThePolygonNative()
        {
            var square = new[] { new PointF(10, 10), new PointF(40, 10), new PointF(40, 40), new PointF(10, 40) };

            using var mask = DrawingExtensions.PreparePolygonMask(new Size(50, 50), square, 1);

            var outline = mask.FindNonZero();
            Assert.NotEmpty(outline);
            Assert.All(outline, x => Assert.True(x.X is >= 9 and <= 41 && x.Y is >= 9 and <= 41 && (x.X <= 11 || x.X >= 39 || x.Y <= 11 || x.Y >= 39), $"{x} is off the outline"));
        }

        [Fact]
        public void StitcherJoinsOverlappingFramesIntoOneCanvasNative()
        {
            var random = new Random(7);
            using var scene = new Image<Bgr, byte>(240, 160);
            for (var y = 0; y < scene.Height; y += 4)
            {
                for (var x = 0; x < scene.Width; x += 4)
                {
                    var color = new Bgr(random.Next(256), random.Next(256), random.Next(256));
                    for (var dy = 0; dy < 4; dy++)
                    {
                        for (var dx = 0; dx < 4; dx++)
                        {
                            scene[y + dy, x + dx] = color;
                        }
                    }
                }
            }

            var stitcher = new ImageStitcher();
            stitcher.Add(Crop(scene, new Rectangle(0, 0, 200, 160)));
            stitcher.Add(Crop(scene, new Rectangle(40, 0, 200, 160)));

            Assert.InRange(stitcher.Canvas.Width, 236, 244);
            Assert.InRange(stitcher.Canvas.Height, 156, 164);
            // Centre of a 4x4 block that only the second frame shows.
            var expected = scene[82, 222];
            var actual = stitcher.Canvas[82, 222];
            Assert.True(Math.Abs(expected.Blue - actual.Blue) + Math.Abs(expected.Green - actual.Green) + Math.Abs(expected.Red - actual.Red) < 60, $"{actual} != {expected}");
        }

        [Fact]
        public void StitcherKeepsItsCanvasWhenItGrowsForAnUnmatchedFrameNative()
        {
            using var first = new Image<Bgr, byte>(20, 10);
            first.SetValue(new Bgr(0, 0, 255));
            var stitcher = new ImageStitcher();
            stitcher.Add(first);

            stitcher.Add(new Image<Bgr, byte>(40, 40));

            Assert.Equal(new Size(40, 40), stitcher.Canvas.Size);
            Assert.Equal(new Bgr(0, 0, 255), stitcher.Canvas[5, 10]);
        }

        private static Image<Bgr, byte> Crop(Image<Bgr, byte> image, Rectangle region)
        {
            using var _ = image.UseROI(region);
            return image.Clone();
        }
    }
}
