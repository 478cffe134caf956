/*
 * Blazor reactive component bound to a BehaviorTreeRootNode that keeps a selected tree node and
 * item, three bool render toggles and a read-only blackboard of AuraVariable entries.
 */
using AntDesign;
using BlazorReteJs;
using LorraLia.BehaviorTree.Nodes;
using LorraLia.BehaviorTree.Scaffolding;
using LorraLia.Shared;
using LorraLia.Shared.Model;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using TordaLor.Blazor;
using TordaLor.Blazor.Controls;
using TordaLor.Blazor.Extensions;
using TordaLor.Scaffolding;

namespace LorraLia.BehaviorTree.BehaviorTreeEditor;

public class BehaviorTreeDebugger : BlazorReactiveComponent<BehaviorTreeRootNode>
{
    public TreeNode<INodeBase> SelectedNode { get; set; }
    
    public INodeBase SelectedItem { get; set; }

    public bool RenderTree { get; set; }
    
    public bool RenderVariables { get; set; }
    
    public bool RenderSettings { get; set; }
    
    /// <summary>
    /// Has no setter, so the collection reference is fixed once the object is built and callers can
    /// only observe it.
    /// </summary>
    public IReadOnlyObservableCollection<AuraVariable> Blackboard { get; }
}
