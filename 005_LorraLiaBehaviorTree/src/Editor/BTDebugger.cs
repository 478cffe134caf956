/*
 * Editor component for a behavior tree root. It tracks the selected tree view node together with
 * the item that node wraps, and exposes the root's blackboard variables.
 */
using System.Reactive.Disposables;
using System.Reactive.Linq;
using AntDesign;
using AntDesign.TreeView;
using BlazorReteJs.Api;
using BlazorReteJs.Api.Events.Selected;
using BlazorReteJs.Api.Events.Selecting;
using LorraLia.BehaviorTree.Contracts;
using LorraLia.BehaviorTree.Nodes;
using LorraLia.Shared.Model;
using TordaLor.Blazor;
using TordaLor.Blazor.Rendering;
using TordaLor.Scaffolding;

namespace LorraLia.BehaviorTree.Editor;

public class BTDebugger : BlazorReactiveComponent<BehaviorTreeRootNode>
{
    public AntDesign.TreeNode<IBTNode>? SelectedNode { get; set; }

    public IBTNode? SelectedItem { get; set; }

    public IReadOnlyObservableCollection<AuraVariable> Blackboard { get; }

    /// <summary>
    /// Clears the view node and the item together, so neither is left pointing at the old
    /// selection.
    /// </summary>
    protected void RemoveSelected()
    {
        SelectedNode = null;
        SelectedItem = null;
    }

    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder) { }
}
