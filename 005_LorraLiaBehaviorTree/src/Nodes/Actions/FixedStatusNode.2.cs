/*
 * A sealed action node tagged "Fixed Status" that holds a settable NodeStatus value.
 */
using LorraLia.Shared.Model;
using LorraLia.Shared.Services;
using TordaLor.Bindings;
using TordaLor.Modularity;

namespace LorraLia.BehaviorTree.Nodes.Actions
{
    [AuraEntity(Name = "Fixed Status")]
    public sealed class FixedStatusNode : ActionNode<FixedStatusNodeProperties>
    {
        /// <summary>
        /// A plain auto-property with no attribute and no validation.
        /// </summary>
        public NodeStatus StatusValue { get; set; }
    }    
}
