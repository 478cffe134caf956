using TordaLor.Blazor;
using TordaLor.Blazor.Services;
using LorraLia.BehaviorTree.BehaviorTreeEditor.Nodes;
using LorraLia.BehaviorTree.Nodes.Actions;
using LorraLia.Shared.Model;
using LorraLia.Shared.Services;
using TordaLor.Scaffolding;
using ReactiveUI;

namespace LorraLia.BehaviorTree.BehaviorTreeEditor.Nodes
{
    [BlazorView(ViewTypeKey = "BehaviorTreeNodeEditorTemplate")]
    public partial class SetBlackboardNodeEditor : BlazorReactiveComponent<SetBlackboardNode>
    {
    }
}
