/*
 * Reactive Blazor component bound to a behavior tree root node, with no members declared here.
 */
namespace LorraLia.BehaviorTree.BehaviorTreeEditor;

public class BehaviorTreeRootNodeSettingsEditor : BlazorReactiveComponent<BehaviorTreeRootNode>
{
}
