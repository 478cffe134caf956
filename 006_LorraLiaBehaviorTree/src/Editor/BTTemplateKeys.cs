/*
 * Holds the fixed string keys for node editor, description and icon templates, so lookups must
 * match them exactly.
 */
namespace LorraLia.BehaviorTree.Editor;

public static class BTTemplateKeys
{
    public const string Editor = "BehaviorTreeNodeEditorTemplate";
    public const string Description = "BehaviorTreeNodeDescriptionTemplate";
    public const string Icon = "BehaviorTreeNodeIconTemplate";
}
