using System.Threading;
using System.Threading.Tasks;

namespace LorraLia.BehaviorTree.Nodes;

public partial class CommentNode
{
    /// <summary>
    /// A comment does nothing when ticked.
    /// </summary>
    protected override Task<NodeStatus> TickInternal(CancellationToken cancellationToken) => Task.FromResult(NodeStatus.Success);
}
