/*
 * Lists which dimensions a node auto-sizes: none, width, height, or both.
 */
namespace LorraLia.BehaviorTree.Nodes;

public enum NodeAutoSizeMode
{
    None,
    Width,
    Height,
    WidthAndHeight
}
