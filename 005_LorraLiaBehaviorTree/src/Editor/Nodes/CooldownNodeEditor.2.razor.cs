using LorraLia.BehaviorTree.Nodes.Decorators;
using TordaLor.Blazor;
using System.Reactive.Linq;

namespace LorraLia.BehaviorTree.Editor.Nodes;

public partial class CooldownNodeEditor : BlazorReactiveComponent<CooldownNode>
{
}
