using LorraLia.Shared.Services;

namespace LorraLia.BehaviorTree.Nodes.Decorators;

[AuraEntity(Name = "Interrupter", Category = "Behavior Tree")] 
public sealed class InterrupterNode : DecoratorNode<InterrupterNodeProperties>
{
    /// <summary>
    /// Two outputs: the condition child and the Then child.
    /// </summary>
    public override int MaxOutputs => 2;
    public IBTNode ConditionNode { get; }
    
    public IBTNode ThenNode { get; }
}
