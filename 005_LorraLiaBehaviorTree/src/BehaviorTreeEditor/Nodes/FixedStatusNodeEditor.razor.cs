using TordaLor.Blazor.Services;
using LorraLia.BehaviorTree.BehaviorTreeEditor.Nodes;
using LorraLia.BehaviorTree.Nodes.Actions;
using TordaLor.Blazor;
using TordaLor.Scaffolding;

namespace LorraLia.BehaviorTree.BehaviorTreeEditor.Nodes
{
    [BlazorView(ViewTypeKey = "BehaviorTreeNodeEditorTemplate")]
    public partial class FixedStatusNodeEditor : BlazorReactiveComponent<FixedStatusNode>
    {
    }
}
