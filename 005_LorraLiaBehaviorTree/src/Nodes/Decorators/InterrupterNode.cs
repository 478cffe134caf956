using LorraLia.Shared.Services;

namespace LorraLia.BehaviorTree.Nodes.Decorators;

[AuraEntity(Name = "Interrupter", Category = "Behavior Tree")] 
public sealed partial class InterrupterNode : DecoratorNode<InterrupterNodeProperties>
{
    /// <summary>
    /// Two outputs: the condition child and the Then child.
    /// </summary>
    public override int MaxOutputs => 2;
    public IBTNode ConditionNode => ChildrenAsList.Items.ElementAtOrDefault(0);
    
    public IBTNode ThenNode => ChildrenAsList.Items.ElementAtOrDefault(1);
}
