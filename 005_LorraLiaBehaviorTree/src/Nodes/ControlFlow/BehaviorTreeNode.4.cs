/*
 * A sealed node tagged "Behavior Tree" that implements IBehaviorTreeNode and derives from NodeBase
 * directly, not from an action or condition base.
 */
using DynamicData;
using DynamicData.Kernel;
using LorraLia.BehaviorTree.Nodes.ControlFlow;
using LorraLia.BehaviorTree.Scaffolding;
using LorraLia.Shared.Model;
using LorraLia.Shared.Services;
using TordaLor.Bindings;
using TordaLor.Modularity;

namespace LorraLia.BehaviorTree.Nodes.ControlFlow
{    
    [AuraEntity(Name = "Behavior Tree")]
    public sealed class BehaviorTreeNode : NodeBase<BehaviorTreeNodeProperties>, IBehaviorTreeNode
    {
        /// <summary>
        /// Both limits are overridden, giving no inputs and a single output; SubTreeNode.SubTree is
        /// typed by the interface this class implements.
        /// </summary>
        public override int MaxInputs => 0;
        public override int MaxOutputs => 1;
    }
}
