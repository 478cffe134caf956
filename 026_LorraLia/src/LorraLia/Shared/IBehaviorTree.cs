/*
 * Behavior-tree item whose root node is ticked asynchronously, with cancellation, returning a node
 * status.
 */
using System.Threading;
using System.Threading.Tasks;
using LorraLia.BehaviorTree.Nodes;
using LorraLia.Shared.Model;
using TordaLor.Common;
using TordaLor.Scaffolding;

namespace LorraLia.Shared;

public interface IBehaviorTree : IEyeItem,
    IEyeContext, IAuraContainer, ICanBeSelected
{
    IBTNode BehaviorTreeRoot { get; }
    Task<NodeStatus> Tick(CancellationToken cancellationToken);
}
