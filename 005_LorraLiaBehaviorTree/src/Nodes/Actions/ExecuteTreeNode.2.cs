/*
 * Action node tagged as the AuraEntity "Run Tree" that exposes linked auras and a getter-only
 * IBehaviorTree it refers to.
 */
using LorraLia.BehaviorTree.Nodes.ControlFlow;
using LorraLia.Shared;
using LorraLia.Shared.Model;
using LorraLia.Shared.Services;
using TordaLor;

namespace LorraLia.BehaviorTree.Nodes.Actions;

[AuraEntity(Name = "Run Tree")]
public sealed class ExecuteTreeNode : ActionNode<ExecuteTreeNodeProperties>, IHasLinkedAuras
{
    public IAuraListStateEvaluator LinkedAuras { get; }
    public IBehaviorTree LinkedBehaviorTree { get; }
}
