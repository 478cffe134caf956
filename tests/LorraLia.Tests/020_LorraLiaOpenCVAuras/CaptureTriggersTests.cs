using Emgu.CV;
using Emgu.CV.Structure;
using LorraLia.BehaviorTree.Nodes;
using LorraLia.OpenCVAuras.Nodes.ColorCheck;
using LorraLia.OpenCVAuras.Nodes.ImageSearch;
using LorraLia.OpenCVAuras.Nodes.MLFindClass;
using LorraLia.OpenCVAuras.Nodes.MLSearch;
using LorraLia.OpenCVAuras.Services;
using LorraLia.OpenCVAuras.Triggers.ColorSearch;
using LorraLia.OpenCVAuras.Triggers.ImageSearch;
using LorraLia.OpenCVAuras.Triggers.MLSearch;
using LorraLia.OpenCVAuras.Triggers.TextSearch;
using LorraLia.OpenCVAuras.Triggers.WindowCapture;
using LorraLia.Shared;
using LorraLia.Shared.Model;
using LorraLia.Shared.Services;
using LorraLia.Shared.Triggers;
using LorraLia.Tests.Shared;
using LorraLia.Tests.UI;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.PixelFormats;
using TordaLor.Modularity;
using TordaLor.Native;
using TordaLor.Scaffolding;
using Unity;
using Xunit;

namespace LorraLia.Tests.OpenCVAuras
{
    /// <summary>
    /// Each capture trigger and node is made at the start from its saved properties and searches a frame the test
    /// hands in through the capture service (the real one captures the screen on Windows).
    /// </summary>
    public class CaptureTriggersTests
    {
        private const int PatternSize = 12;

        private sealed class HandedInCapture(Image<Bgr, byte> frame) : IWindowImageCapture
        {
            public WindowImageCapturedEventArgs Capture(IWindowHandle window) => new() { InputImage = frame.Clone() };
        }

        [Theory]
        [InlineData("Capture", true)]
        [InlineData("ColorEuclidean", true)]
        [InlineData("ColorEuclidean", false)]
        [InlineData("ColorCiede2000", true)]
        [InlineData("ColorCiede2000", false)]
        [InlineData("Image", true)]
        [InlineData("Image", false)]
        [InlineData("ML", true)]
        [InlineData("ML", false)]
        [InlineData("Text", true)]
        [InlineData("Text", false)]
        public void TriggerFindsTargetInFrameAndTurnsActiveNative(string kind, bool withTarget)
        {
            using var frame = MakeFrame(kind, withTarget);
            using var container = StartContainer.Create();
            container.RegisterInstance<IWindowImageCapture>(new HandedInCapture(frame));
            var properties = MakeProperties(kind);
            using var trigger = (IDisposable)container.Resolve<IAuraObjectFactory>().CreateModel<IAuraTrigger>(properties);

            var detected = ((dynamic)trigger).Refresh(default(CancellationToken)).Detected as ICaptureTriggerDetectionResult;

            Assert.Equal(withTarget, detected.Success);
            if (withTarget)
            {
                var target = kind == "Text" ? new System.Drawing.Rectangle(20, 25, 200, 35) : new System.Drawing.Rectangle(30, 20, PatternSize, PatternSize);
                Assert.True(detected.Bounds.Value.IntersectsWith(target), $"{detected.Bounds} at the target");
            }

            Wait.Until(() => ((IAuraTrigger)trigger).IsActive == withTarget, $"trigger active = {withTarget}");
        }

        [Theory]
        [InlineData(20, 10, 50, 40, true)]
        [InlineData(50, 0, 30, 60, false)]
        public void TriggerSearchesOnlyItsWindowRegionNative(int x, int y, int width, int height, bool found)
        {
            using var frame = MakeFrame("ColorEuclidean", true);
            using var container = StartContainer.Create();
            container.RegisterInstance<IWindowImageCapture>(new HandedInCapture(frame));
            var properties = (ColorSearchTriggerProperties)MakeProperties("ColorEuclidean");
            properties.TargetWindowRegion = new ComplexPositionProperties { Bounds = new Rectangle(x, y, width, height) };
            using var trigger = container.Resolve<IAuraObjectFactory>().CreateModel<IColorSearchTrigger>(properties);

            var processed = trigger.Refresh();

            Assert.Equal(found, processed.Detected.Success);
            if (found)
            {
                Assert.True(processed.ToWindow(processed.Detected.Bounds.Value).IntersectsWith(new System.Drawing.Rectangle(30, 20, PatternSize, PatternSize)));
            }
        }

        [Theory]
        [InlineData("ColorEuclidean", true)]
        [InlineData("ColorEuclidean", false)]
        [InlineData("Image", true)]
        [InlineData("Image", false)]
        [InlineData("ML", true)]
        [InlineData("ML", false)]
        public async Task NodeSucceedsOnlyWhenTheScreenHoldsTheTargetNative(string kind, bool withTarget)
        {
            using var frame = MakeFrame(kind, withTarget);
            using var container = StartContainer.Create();
            container.RegisterInstance<IWindowImageCapture>(new HandedInCapture(frame));
            var threshold = new ValueRange<Percentage> { Min = new Percentage(90) };
            IAuraProperties properties = kind switch
            {
                "ColorEuclidean" => new ColorCheckNodeProperties { TargetColor = Color.FromRgb(200, 30, 30), SimilarityThreshold = threshold, ColorComparisonGranularity = ColorComparisonGranularity.AverageBlock4By4 },
                "Image" => new ImageSearchNodeProperties { ImageData = new BinaryResourceRef { Value = EncodePattern() }, SimilarityThreshold = threshold },
                _ => new MLSearchNodeProperties { MLModelData = new BinaryResourceRef { Value = TinyYoloModel.Create() }, MLClassName = "red", ConfidenceThreshold = 80 },
            };
            using var node = container.Resolve<IAuraObjectFactory>().CreateModel<INode>(properties);

            Assert.Equal(withTarget ? NodeStatus.Success : NodeStatus.Failure, await node.Tick(CancellationToken.None));
        }

        [Fact]
        public void ColourSearchKeepsItsColourThroughSaveAndReloadNative()
        {
            using var frame = MakeFrame("ColorEuclidean", false);
            using var container = StartContainer.Create();
            container.RegisterInstance<IWindowImageCapture>(new HandedInCapture(frame));
            var serializer = container.Resolve<IConfigSerializer>();
            var search = serializer.Deserialize<ColorSearchTriggerProperties>(serializer.Serialize(MakeProperties("ColorEuclidean")));
            var check = serializer.Deserialize<ColorCheckNodeProperties>(serializer.Serialize(new ColorCheckNodeProperties { TargetColor = Color.FromRgb(200, 30, 30) }));
            using var trigger = container.Resolve<IAuraObjectFactory>().CreateModel<IColorSearchTrigger>(search);

            Assert.False(trigger.Refresh().Detected.Success);
            Assert.Equal(Color.FromRgb(200, 30, 30), search.TargetColor);
            Assert.Equal(Color.FromRgb(200, 30, 30), check.TargetColor);
        }

        private static WindowCaptureTriggerProperties MakeProperties(string kind) => kind switch
        {
            "ColorEuclidean" or "ColorCiede2000" => new ColorSearchTriggerProperties
            {
                TargetColor = Color.FromRgb(200, 30, 30),
                SimilarityMethod = kind == "ColorEuclidean" ? ColorSimilarityMethod.EuclideanDistance : ColorSimilarityMethod.CIEDE2000,
                ColorComparisonGranularity = ColorComparisonGranularity.AverageBlock4By4,
            },
            "Capture" => new DebugWindowCaptureTriggerProperties(),
            "Image" => new ImageSearchTriggerProperties { ImageData = new BinaryResourceRef { Value = EncodePattern() } },
            "ML" => new MLSearchTriggerProperties { MLModelData = new BinaryResourceRef { Value = TinyYoloModel.Create() }, MLClassName = "red", SimilarityThreshold = 80 },
            "Text" => new TextSearchTriggerProperties { TargetText = "*hello*", IgnoreCase = true, IncludeTextSegments = true },
            _ => throw new ArgumentOutOfRangeException(nameof(kind))
        };

        /// <summary>
        /// Noise, with the target at (30, 20) when asked for: a red square for the colour and ML searches, the
        /// pattern for the image search; for the text search a page with HELLO (or another word) on it.
        /// </summary>
        private static Image<Bgr, byte> MakeFrame(string kind, bool withTarget)
        {
            if (kind == "Text")
            {
                using var page = new OpenCvSharp.Mat(80, 240, OpenCvSharp.MatType.CV_8UC3, OpenCvSharp.Scalar.All(255));
                OpenCvSharp.Cv2.PutText(page, withTarget ? "HELLO 42" : "WORLD 42", new OpenCvSharp.Point(20, 55), OpenCvSharp.HersheyFonts.HersheySimplex, 1.2, OpenCvSharp.Scalar.All(0), 2);
                using var wrapped = new Image<Bgr, byte>(page.Cols, page.Rows, (int)page.Step(), page.Data);
                return wrapped.Clone();
            }

            var frame = new Image<Bgr, byte>(80, 60);
            CvInvoke.Randn(frame, new MCvScalar(60, 90, 60), new MCvScalar(20, 20, 20));
            if (withTarget)
            {
                for (var y = 0; y < PatternSize; y++)
                for (var x = 0; x < PatternSize; x++)
                {
                    frame[20 + y, 30 + x] = kind == "Image" ? PatternAt(x, y) : kind == "ML" ? new Bgr(0, 0, 255) : new Bgr(30, 30, 200);
                }
            }

            return frame;
        }

        private static Bgr PatternAt(int x, int y) => (x / 3 + y / 4) % 2 == 0 ? new Bgr(250, 250, 250) : new Bgr(0, 0, 0);

        private static byte[] EncodePattern()
        {
            using var pattern = new SixLabors.ImageSharp.Image<Rgb24>(PatternSize, PatternSize);
            for (var y = 0; y < PatternSize; y++)
            for (var x = 0; x < PatternSize; x++)
            {
                var value = (byte)PatternAt(x, y).Red;
                pattern[x, y] = new Rgb24(value, value, value);
            }

            using var stream = new MemoryStream();
            pattern.SaveAsPng(stream);
            return stream.ToArray();
        }
    }
}
