/*
 * Reactive Blazor editor for an ExecuteAuraNode action that exposes popup-editor and
 * remove-evaluator commands.
 */
using LorraLia.BehaviorTree.Nodes.Actions;

namespace LorraLia.BehaviorTree.BehaviorTreeEditor.Nodes;

public class ExecuteAuraNodeEditor : BlazorReactiveComponent<ExecuteAuraNode>
{
    public ICommandWrapper ShowPopupEditor { get; }

    public ICommandWrapper RemoveEvaluator { get; }
}
