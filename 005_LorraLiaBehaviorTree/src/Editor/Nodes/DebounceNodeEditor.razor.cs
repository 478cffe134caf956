using TordaLor.Blazor.Services;
using System.Reactive.Linq;
using LorraLia.BehaviorTree.Nodes.Decorators;
using TordaLor.Blazor;

namespace LorraLia.BehaviorTree.Editor.Nodes;

[BlazorView(ViewTypeKey = "BehaviorTreeNodeEditorTemplate")]
public partial class DebounceNodeEditor : BlazorReactiveComponent<DebounceNode>
{
}
