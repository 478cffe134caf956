using TordaLor.Blazor;
using LorraLia.BehaviorTree.BehaviorTreeEditor.Nodes;
using LorraLia.BehaviorTree.Nodes.Actions;

namespace LorraLia.BehaviorTree.BehaviorTreeEditor.Nodes
{
    public partial class ExecuteScriptNodeEditor : BlazorReactiveComponent<ExecuteScriptNode>
    {
    }
}
