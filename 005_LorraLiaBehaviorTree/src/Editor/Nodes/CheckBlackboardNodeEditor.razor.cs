using LorraLia.BehaviorTree.Nodes.Conditions;
using LorraLia.Repl;
using TordaLor.Blazor;
using System.Reactive.Linq;

namespace LorraLia.BehaviorTree.Editor.Nodes;

public partial class CheckBlackboardNodeEditor : BlazorReactiveComponent<CheckBlackboardNode>
{
}
