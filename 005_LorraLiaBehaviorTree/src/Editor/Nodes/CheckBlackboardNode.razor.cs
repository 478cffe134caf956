using System.Reactive.Linq;
using LorraLia.BehaviorTree.Nodes.Conditions;
using LorraLia.Scripting.LanguageSpecific;
using LorraLia.Shared.Modularity;
using TordaLor.Blazor.Services;

namespace LorraLia.BehaviorTree.Editor.Nodes;

public partial class CheckBlackboardNodeEditor : TordaLor.Blazor.BlazorReactiveComponent<CheckVariableNode>
{
}
