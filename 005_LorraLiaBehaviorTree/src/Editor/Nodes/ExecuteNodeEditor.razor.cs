using System.Reactive.Linq;
using LorraLia.BehaviorTree.Nodes.Actions;
using TordaLor.Blazor;

namespace LorraLia.BehaviorTree.Editor.Nodes;

public partial class ExecuteAuraNodeEditor : BlazorReactiveComponent<ExecuteAuraNode>
{
}
