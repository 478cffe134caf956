namespace LorraLia.BehaviorTree.Nodes;

/// <summary>
/// Shared base for the settings of decorator nodes.
/// </summary>
public abstract record BTDecoratorNodePropertiesBase : BTNodePropertiesBase
{
}

/// <summary>
/// Shared base for the settings of condition nodes.
/// </summary>
public abstract record BTConditionNodePropertiesBase : BTNodePropertiesBase
{
}
