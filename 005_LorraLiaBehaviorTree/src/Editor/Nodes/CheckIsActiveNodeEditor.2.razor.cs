using LorraLia.BehaviorTree.Nodes.Conditions;
using TordaLor.Blazor;
using TordaLor.Scaffolding;
using System.Reactive.Linq;

namespace LorraLia.BehaviorTree.Editor.Nodes;

public partial class CheckIsActiveNodeEditor : BlazorReactiveComponent<CheckIsActiveNode>
{
}
