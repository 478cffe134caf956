using LorraLia.BehaviorTree.Nodes;

namespace LorraLia.BehaviorTree;

/// <summary>
/// Saved settings of the behavior-tree root node; the trees themselves are its children.
/// </summary>
public sealed record BTRootNodeProperties : BTNodePropertiesBase
{
    public override int Version { get; set; }
}
