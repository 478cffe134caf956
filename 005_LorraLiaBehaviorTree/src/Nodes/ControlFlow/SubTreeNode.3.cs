/*
 * Node named "SubTree" pairing a settable TreeId aura property with a get-only behavior-tree node
 * reference.
 */
using LorraLia.Shared.Model;
using LorraLia.Shared.Services;

namespace LorraLia.BehaviorTree.Nodes.ControlFlow;

[AuraEntity(Name = "SubTree")]
public sealed class SubTreeNode : NodeBase<SubTreeNodeProperties>
{
    public IBehaviorTreeNode SubTree { get; }
    
    [AuraProperty]
    public string TreeId { get; set; }
}
