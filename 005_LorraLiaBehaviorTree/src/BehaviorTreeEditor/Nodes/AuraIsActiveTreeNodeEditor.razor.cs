/*
 * Reactive Blazor editor bound to an AuraIsActiveNode condition that exposes two command wrappers,
 * one for showing a popup editor and one for removing an evaluator.
 */
using LorraLia.BehaviorTree.Nodes.Conditions;
using TordaLor.Blazor;
using TordaLor.Scaffolding;

namespace LorraLia.BehaviorTree.BehaviorTreeEditor.Nodes;

public class AuraIsActiveTreeNodeEditor : BlazorReactiveComponent<AuraIsActiveNode>
{
    public ICommandWrapper ShowPopupEditor { get; }

    public ICommandWrapper RemoveEvaluator { get; }
}
