using System.Drawing;
using Emgu.CV;
using Emgu.CV.Structure;
using LorraLia.BehaviorTree;
using LorraLia.BehaviorTree.Nodes;
using LorraLia.BehaviorTree.Nodes.ControlFlow;
using LorraLia.OpenCVAuras;
using LorraLia.OpenCVAuras.ML.Yolo;
using LorraLia.OpenCVAuras.Nodes.MLFindClass;
using LorraLia.OpenCVAuras.Nodes.MLSearch;
using LorraLia.OpenCVAuras.Services;
using LorraLia.OpenCVAuras.Triggers.WindowCapture;
using LorraLia.Scripting.UserSpace;
using LorraLia.Shared.Model;
using LorraLia.Shared.Services;
using LorraLia.Tests.BehaviorTreeEditor;
using LorraLia.Tests.UI;
using TordaLor.Modularity;
using TordaLor.Native;
using TordaLor.Scaffolding;
using Unity;
using Xunit;

namespace LorraLia.Tests.OpenCVAuras
{
    /// <summary>
    /// The ML find-class node picks one of the objects the tree's ML Search node found.
    /// </summary>
    public class MLFindClassNodeTests
    {
        private static readonly YoloPrediction[] Predictions =
        {
            Prediction("blue", 0.95f, 40, 40, 10),
            Prediction("red", 0.9f, 0, 0, 10),
            Prediction("red", 0.6f, 20, 20, 30),
        };

        [Theory]
        [InlineData("red, blue", MLFindClassStrategy.FirstInList, 1)]
        [InlineData("red, blue", MLFindClassStrategy.HighestConfidence, 0)]
        [InlineData("red, blue", MLFindClassStrategy.Closest, 2)]
        [InlineData("red of 70%", MLFindClassStrategy.Closest, 1)]
        [InlineData("area up to 200", MLFindClassStrategy.Closest, 0)]
        [InlineData("none", MLFindClassStrategy.FirstInList, 0)]
        [InlineData("green", MLFindClassStrategy.HighestConfidence, -1)]
        public void SelectKeepsThePredictionsPassingAFilterAndPicksByStrategy(string filters, MLFindClassStrategy strategy, int expected)
        {
            var classFilters = filters switch
            {
                "red, blue" => new MLFindClassFilter[] { new() { ClassName = "red" }, new() { ClassName = "Blue" } },
                "red of 70%" => new MLFindClassFilter[] { new() { ClassName = "red", ConfidenceThreshold = new Percentage(70) } },
                "area up to 200" => new MLFindClassFilter[] { new() { AreaThreshold = new ValueRange<float> { Max = 200, UseUpperBound = true } } },
                "green" => new MLFindClassFilter[] { new() { ClassName = "green" } },
                _ => null,
            };

            var chosen = MLFindClassNode.Select(Predictions, classFilters, strategy, new PointF(30, 30));

            Assert.Equal(expected < 0 ? null : Predictions[expected], chosen);
        }

        [Theory]
        [InlineData("red", true)]
        [InlineData("blue", false)]
        public async Task SavedTreeFindsTheObjectClosestToTheCentreOrFailsNative(string className, bool found)
        {
            using var frame = new Image<Bgr, byte>(80, 60);
            CvInvoke.Randn(frame, new MCvScalar(60, 90, 60), new MCvScalar(20, 20, 20));
            var corner = new Rectangle(0, 0, 20, 15);
            var centre = new Rectangle(30, 23, 20, 15);
            foreach (var square in new[] { corner, centre })
            for (var y = square.Top; y < square.Bottom; y++)
            for (var x = square.Left; x < square.Right; x++)
            {
                frame[y, x] = new Bgr(0, 0, 255);
            }

            using var container = StartContainer.Create();
            container.RegisterInstance<IWindowImageCapture>(new CaptureOf(frame));
            var tree = BehaviorTreeStartTests.Node(new SequenceNodeProperties(),
                BehaviorTreeStartTests.Node(new MLSearchNodeProperties { MLModelData = new BinaryResourceRef { Value = TinyYoloModel.Create() }, ConfidenceThreshold = 80 }),
                BehaviorTreeStartTests.Node(new MLFindClassNodeProperties { ClassFilters = new[] { new MLFindClassFilter { ClassName = className } }, Strategy = MLFindClassStrategy.Closest }));
            var rootProperties = BehaviorTreeStartTests.Node(new BehaviorTreeRootProperties { MainTreeId = "Main" },
                BehaviorTreeStartTests.Node(new BehaviorTreeNodeProperties(), tree) with { Id = "Main" });
            using var root = (IBehaviorTreeRootNode) container.Resolve<IAuraObjectFactory>().CreateModel<INode>(rootProperties);

            await root.Tick(CancellationToken.None);

            Assert.Equal(found ? NodeStatus.Success : NodeStatus.Failure, root.MainTree.ChildrenAsList.Items.Single().ChildrenAsList.Items.OfType<MLFindClassNode>().Single().Status);
            var bounds = root.Blackboard.GetValue<Rectangle?>(WellKnownCvVariables.CvResultBounds);
            Assert.Equal(found, bounds?.IntersectsWith(centre) == true && !bounds.Value.IntersectsWith(corner));
        }

        private static YoloPrediction Prediction(string name, float score, float x, float y, float size) => new()
        {
            Score = score, Rectangle = new RectangleF(x, y, size, size), Label = new YoloLabel { Name = name },
        };

        private sealed class CaptureOf(Image<Bgr, byte> frame) : IWindowImageCapture
        {
            public WindowImageCapturedEventArgs Capture(IWindowHandle window) => new() { InputImage = frame.Clone() };
        }
    }
}
