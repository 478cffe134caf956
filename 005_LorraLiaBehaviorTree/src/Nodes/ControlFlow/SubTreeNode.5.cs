/*
 * Node that names another tree by a persisted TreeId and exposes that tree as SubTree.
 */
namespace LorraLia.BehaviorTree.Nodes.ControlFlow;

[AuraEntity(Name = "SubTree")]
public sealed class SubTreeNode : NodeBase<SubTreeNodeProperties>
{
    public IBehaviorTreeNode? SubTree { get; }
    
    [AuraProperty] 
    public string? TreeId { get; set; }
}
