namespace LorraLia.BehaviorTree.Nodes;

/// <summary>
/// An abstract base record for condition node properties that adds nothing to NodePropertiesBase.
/// </summary>
public abstract record ConditionNodePropertiesBase : NodePropertiesBase
{

}
