namespace LorraLia.BehaviorTree.Nodes.Actions;

[AuraEntity(Name = "Fixed Status")]
public sealed class FixedStatusNode : ActionNode<FixedStatusNodeProperties>
{
    public NodeStatus StatusValue { get; set; }
}
