/*
 * A sealed node tagged "SubTree" that holds a settable tree id string and a read-only
 * IBehaviorTreeNode, which BehaviorTreeNode implements.
 */
using DynamicData;
using DynamicData.Kernel;
using LorraLia.BehaviorTree.Nodes.ControlFlow;
using LorraLia.Shared.Model;
using LorraLia.Shared.Services;
using TordaLor.Bindings;
using TordaLor.Modularity;
using Unity;
using LorraLia.BehaviorTree.Scaffolding;
using TordaLor;
using TordaLor.Logging;

namespace LorraLia.BehaviorTree.Nodes.ControlFlow
{
    [AuraEntity(Name = "SubTree")]
    public sealed class SubTreeNode : NodeBase<SubTreeNodeProperties>
    {
        /// <summary>
        /// It has only a getter, so it is fixed at construction.
        /// </summary>
        public IBehaviorTreeNode SubTree { get; }

        /// <summary>
        /// This is the only AuraProperty here, since SubTree is not marked.
        /// </summary>
        [AuraProperty]
        public string TreeId { get; set; }
    }
}
