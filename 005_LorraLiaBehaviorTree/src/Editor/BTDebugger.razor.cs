/*
 * Blazor code-behind for a debugger view over a BehaviorTreeRootNode, exposing the selected
 * AntDesign tree node, the selected IBTNode item and a read-only blackboard of AuraVariable
 * entries.
 */
using System.Reactive.Linq;
using System.Reactive.Subjects;
using AntDesign;
using LorraLia.BehaviorTree.Nodes;
using LorraLia.Shared.Model;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using TordaLor.Blazor;
using TordaLor.Scaffolding;
using DynamicData.Binding;
using TreeNode = AntDesign.TreeNode<LorraLia.BehaviorTree.Nodes.IBTNode>;

namespace LorraLia.BehaviorTree.Editor;

public partial class BTDebugger : BlazorReactiveComponent<BehaviorTreeRootNode>
{
    public TreeNode SelectedNode { get; set; }

    public IBTNode SelectedItem { get; set; }

    /// <summary>
    /// Getter-only, so it can be assigned only during construction; consumers get change
    /// notifications but cannot modify the collection.
    /// </summary>
    public IReadOnlyObservableCollection<AuraVariable> Blackboard { get; }

    protected void RemoveSelected()
    {
    }
}
