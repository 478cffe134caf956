namespace LorraLia.BehaviorTree.Nodes;

/// <summary>
/// Shared base for the settings of macro nodes (block, repeat).
/// </summary>
public abstract record BTMacroNodePropertiesBase : BTNodePropertiesBase
{
}
