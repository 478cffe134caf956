/*
 * Holds the resource key naming the node description template.
 */
namespace LorraLia.BehaviorTree.BehaviorTreeEditor;

public static class BehaviorTreeTemplateKeys
{
    public const string Description = "BehaviorTreeNodeDescriptionTemplate";
}
