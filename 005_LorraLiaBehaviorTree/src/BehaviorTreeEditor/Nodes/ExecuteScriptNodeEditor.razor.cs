using TordaLor.Blazor.Services;
using TordaLor.Blazor;
using LorraLia.BehaviorTree.BehaviorTreeEditor.Nodes;
using LorraLia.BehaviorTree.Nodes.Actions;

namespace LorraLia.BehaviorTree.BehaviorTreeEditor.Nodes
{
    [BlazorView(ViewTypeKey = "BehaviorTreeNodeEditorTemplate")]
    public partial class ExecuteScriptNodeEditor : BlazorReactiveComponent<ExecuteScriptNode>
    {
    }
}
