namespace LorraLia.BehaviorTree.Nodes.Conditions;

[AuraEntity(Name = "Aura Is Active")]
public sealed class AuraIsActiveNode : ConditionNode<AuraIsActiveNodeProperties>
{
    public IAuraListStateEvaluator LinkedAuras { get; }
}
