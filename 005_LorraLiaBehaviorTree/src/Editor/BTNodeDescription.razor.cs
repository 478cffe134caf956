/*
 * Shows the behavior-tree node behind a Rete editor node: the Rete node's content carries a node
 * id, which is looked up in NodeStorage to find the node itself. Once parameters are set, the
 * component follows the Rete node's Selected flag, copying it into IsActive and, on each
 * selection, scrolling the view to that node.
 */
using System;
using System.Reactive;
using BlazorReteJs;
using LorraLia.BehaviorTree.Editor.Rete;
using LorraLia.BehaviorTree.Nodes;
using LorraLia.BehaviorTree.Nodes.ControlFlow;
using Microsoft.AspNetCore.Components;
using TordaLor.Blazor;
using ReactiveUI;
using TordaLor.Scaffolding;

namespace LorraLia.BehaviorTree.Editor;

public partial class BTNodeDescription : BlazorReactiveComponent
{
    [Parameter]
    public BlazorReteNode<BTReteNodeParams> ReteNode { get; set; }

    public INode Node => ReteNode?.Content.NodeId is { } nodeId && NodeStorage.TryGet(nodeId, out var node) ? node : null;

    /// <summary>
    /// The null-forgiving access throws if Node could not be resolved, so read this only while a
    /// node is present.
    /// </summary>
    public Type NodeType => Node!.GetType();

    public string NodeIconName => GetIconName();

    protected override void OnParametersSet()
    {
        base.OnParametersSet();
        
        if (ReteNode == null)
        {
            return;
        }

        disposables.Add(ReteNode.WhenAnyValue(x => x.Selected)
            .Subscribe(
                x =>
                {
                    IsActive = x;
                    if (!x)
                    {
                        return;
                    }
                    InvokeAsyncSafe(() => ScrollToThis(ReteNode.Content.NodeId));
                },
                x => Log.Error("Failed to update Active state for control", x)));
    }
}
