/*
 * A label component for a node, exposing the icon id that BehaviorTreeIcons resolves from the
 * node's runtime type.
 */
using System.Reactive.Disposables;
using LorraLia.BehaviorTree.Nodes;
using Microsoft.AspNetCore.Components;
using TordaLor.Blazor;
using TordaLor.Scaffolding;

namespace LorraLia.BehaviorTree.BehaviorTreeEditor;

public class BehaviorTreeNodeLabel : BlazorReactiveComponent<INodeBase>
{
    public string NodeIconId => BehaviorTreeIcons.ResolveNodeIconId(ViewModel);
}
