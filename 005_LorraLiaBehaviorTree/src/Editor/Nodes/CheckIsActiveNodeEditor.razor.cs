using System.Reactive.Linq;
using LorraLia.BehaviorTree.Nodes.Conditions;

namespace LorraLia.BehaviorTree.Editor.Nodes;

public partial class CheckIsActiveNodeEditor : TordaLor.Blazor.BlazorReactiveComponent<CheckIsActiveNode>
{
}
