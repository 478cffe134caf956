/*
 * Blazor reactive component over a behavior tree root node that holds the debugger's view state:
 * the selected tree node and item, two render flags and a read-only blackboard variable
 * collection.
 */
namespace LorraLia.BehaviorTree.BehaviorTreeEditor;

public partial class BehaviorTreeDebugger : BlazorReactiveComponent<BehaviorTreeRootNode>
{
    public TreeNode<INodeBase>? SelectedNode { get; set; }
    
    public INodeBase? SelectedItem { get; set; }

    public bool RenderTree { get; set; }
    
    public bool RenderVariables { get; set; }

    public IReadOnlyObservableCollection<AuraVariable>? Blackboard { get; }

    protected void RemoveSelected()
    {
    }
}
