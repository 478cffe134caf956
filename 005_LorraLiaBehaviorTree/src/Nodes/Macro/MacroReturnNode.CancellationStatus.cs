/*
 * Declares the macro Return control-flow action node, which carries a settable CancellationStatus
 * that defaults to NodeStatus.Failure.
 */
using System.ComponentModel;
using LorraLia.BehaviorTree.Nodes;
using LorraLia.BehaviorTree.Scaffolding;
using LorraLia.Shared.Services;
using TordaLor.Scaffolding;

namespace LorraLia.BehaviorTree.Nodes.Macro
{
    [AuraEntity(Name = "Return", Category = "Macro")]
    public sealed partial class MacroReturnNode : ActionNode<MacroReturnNodeProperties>, IControlFlowNode
    {
        public NodeStatus CancellationStatus { get; set; } = NodeStatus.Failure;
    }
}
