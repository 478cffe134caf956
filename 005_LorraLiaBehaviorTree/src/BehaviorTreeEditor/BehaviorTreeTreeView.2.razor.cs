namespace LorraLia.BehaviorTree.BehaviorTreeEditor;

/// <summary>
/// Tree view listing the contents of a root node.
/// </summary>
public class BehaviorTreeTreeView : BlazorReactiveComponent<BehaviorTreeRootNode>
{
}
