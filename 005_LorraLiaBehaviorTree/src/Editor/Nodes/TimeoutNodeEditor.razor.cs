using TordaLor.Blazor.Services;
using LorraLia.BehaviorTree.Nodes.Decorators;
using TordaLor.Blazor;

namespace LorraLia.BehaviorTree.Editor.Nodes
{
    [BlazorView(ViewTypeKey = "BehaviorTreeNodeEditorTemplate")]
    public partial class TimeoutNodeEditor : BlazorReactiveComponent<TimeoutNode>
    {
    }
}
