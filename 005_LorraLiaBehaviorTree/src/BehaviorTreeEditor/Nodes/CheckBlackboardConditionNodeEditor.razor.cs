/*
 * Reactive Blazor editor for a CheckBlackboardNode that exposes a DynamicData observable list of
 * compilation diagnostics, so the list can be observed as its contents change.
 */
using DynamicData;
using LorraLia.BehaviorTree.Nodes.Conditions;
using LorraLia.Repl;
using TordaLor.Blazor;
using TordaLor.Scaffolding;

namespace LorraLia.BehaviorTree.BehaviorTreeEditor.Nodes;

public partial class CheckBlackboardConditionNodeEditor : BlazorReactiveComponent<CheckBlackboardNode>
{
    public IObservableList<CompilationDiagnostic> Diagnostics { get; }
}
