using System.Reactive.Linq;
using LorraLia.BehaviorTree.Nodes.Decorators;
using TordaLor.Blazor;

namespace LorraLia.BehaviorTree.Editor.Nodes;

public partial class DebounceNodeEditor : BlazorReactiveComponent<DebounceNode>
{
}
