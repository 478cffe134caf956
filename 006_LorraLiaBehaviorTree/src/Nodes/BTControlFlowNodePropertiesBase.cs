namespace LorraLia.BehaviorTree.Nodes;

/// <summary>
/// Shared base for the settings of control-flow nodes (sequence, selector, if-then-else).
/// </summary>
public abstract record BTControlFlowNodePropertiesBase : BTNodePropertiesBase
{
}
