namespace LorraLia.BehaviorTree.BehaviorTreeEditor;

/// <summary>
/// Tree view listing the contents of a root node.
/// </summary>
public partial class BehaviorTreeTreeView : BlazorReactiveComponent<BehaviorTreeRootNode>
{
}
