namespace LorraLia.BehaviorTree.Nodes.Actions;

[AuraEntity(Name = "Execute Aura")]
public sealed class ExecuteAuraNode : ActionNode<ExecuteAuraNodeProperties>
{
    public IAuraListStateEvaluator LinkedAuras { get; }

}
