using System.Drawing;
using System.Threading;
using System.Threading.Tasks;
using Emgu.CV;
using Emgu.CV.Structure;
using LorraLia.BehaviorTree.Nodes;
using LorraLia.OpenCVAuras.Services;
using Unity;

namespace LorraLia.OpenCVAuras.Nodes;

/// <summary>
/// Base of the behavior tree nodes that search the screen: a tick captures the screen, searches it and succeeds when
/// the search finds its target. The result and its bounds go to the tree's blackboard (WellKnownCvVariables).
/// </summary>
public abstract class CaptureNodeBase<T> : ActionNode<T> where T : CaptureNodeProperties, new()
{
    [Dependency]
    public IWindowImageCapture ImageCapture { get; init; }

    protected sealed override Task<NodeStatus> TickAction(CancellationToken cancellationToken)
    {
        return Task.Run(() =>
        {
            using var image = ImageCapture.Capture(null).InputImage;
            var (found, bounds, result, resultVariable) = Search(image, cancellationToken);
            Blackboard?.AddOrUpdate(WellKnownCvVariables.CvResult, result);
            Blackboard?.AddOrUpdate(resultVariable, result);
            Blackboard?.AddOrUpdate(WellKnownCvVariables.CvResultBounds, bounds);
            return found ? NodeStatus.Success : NodeStatus.Failure;
        }, cancellationToken);
    }

    /// <summary>
    /// Searches the captured screen; the result is stored under CvResult and under resultVariable.
    /// </summary>
    protected abstract (bool Found, Rectangle? Bounds, object Result, string ResultVariable) Search(Image<Bgr, byte> image, CancellationToken cancellationToken);
}
