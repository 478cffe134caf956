/*
 * Reactive Blazor editor for a SetBlackboardNode action that exposes a DynamicData observable list
 * of compilation diagnostics for its expression.
 */
using DynamicData;
using LorraLia.BehaviorTree.Nodes.Actions;
using LorraLia.Repl;
using TordaLor.Blazor;
using TordaLor.Scaffolding;

namespace LorraLia.BehaviorTree.BehaviorTreeEditor.Nodes;

public class SetBlackboardConditionNodeEditor : BlazorReactiveComponent<SetBlackboardNode>
{
    public IObservableList<CompilationDiagnostic> Diagnostics { get; }

}
