namespace LorraLia.BehaviorTree.Scaffolding;

/// <summary>
/// Marks a node that is written out as part of a saved tree.
/// </summary>
public interface IBehaviorTreeSerializable
{
}
