using TordaLor.Blazor;

namespace LorraLia.BehaviorTree.BehaviorTreeEditor
{
    public partial class BehaviorTreeTreeView : BlazorReactiveComponent<BehaviorTreeRootNode>
    {
    }
}
