/*
 * Declares the editor, icon and description views for a set-variable node. The editor takes a
 * cascaded host context and holds its own status-panel flag.
 */
using LorraLia.BehaviorTree.Nodes.Actions;
using JetBrains.Annotations;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using TordaLor;
using TordaLor.Blazor;
using TordaLor.Blazor.Controls;
using TordaLor.Blazor.Services;
using TordaLor.Modularity;

namespace LorraLia.BehaviorTree.Editor.Nodes;

[BlazorView(ViewTypeKey = "BehaviorTreeNodeEditorTemplate")]
public partial class SetVariableNodeEditor : BlazorReactiveComponent<SetVariableNode>
{
    /// <summary>
    /// Blazor fills this from an enclosing cascading value of type BTNodeEditorHostContext; it
    /// stays null when no ancestor supplies one.
    /// </summary>
    [CascadingParameter]
    public BTNodeEditorHostContext HostContext { get; set; }
    
    public bool StatusPanelExpanded { get; set; }
}
   
[BlazorView(ViewTypeKey = "BehaviorTreeNodeIconTemplate")]
public class SetVariableNodeIcon: BlazorReactiveComponent<SetVariableNode>;

[BlazorView(ViewTypeKey = "BehaviorTreeNodeDescriptionTemplate")]
public class SetVariableNodeDescription : BlazorReactiveComponent<SetVariableNode>;
