/*
 * Node for one behavior tree in a document, allowing one input and one output. It carries a shared
 * flag.
 */
using System.Reactive.Disposables;
using System.Reactive.Linq;
using LorraLia.BehaviorTree.Scaffolding;
using LorraLia.Shared.Model;
using LorraLia.Shared.Services;
using TordaLor.Bindings;
using TordaLor.Native;

namespace LorraLia.BehaviorTree.Nodes.ControlFlow;

[AuraEntity(Name = "Behavior Tree")]
public sealed class BehaviorTreeNode : NodeBase<BehaviorTreeNodeProperties>, IBehaviorTreeNode
{
    public override int MaxInputs => 1;

    public override int MaxOutputs => 1;

    /// <summary>
    /// Marked as an aura property and backed by Configuration, so the flag lives in the node's
    /// properties record and not in a field of the node.
    /// </summary>
    [AuraProperty]
    public bool IsShared
    {
        get => Configuration.IsShared;
        set => Configuration.IsShared = value;
    }
}
