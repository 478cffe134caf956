/*
 * Declares the editor, icon and description views for an execute-script node. Each is a reactive
 * component over that node, tagged with the view key of its template slot.
 */
using System.Text.Json;
using DynamicData;
using LorraLia.BehaviorTree.Nodes.Conditions;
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
public partial class ExecuteScriptNodeEditor : BlazorReactiveComponent<ExecuteScriptNode>
{
    /// <summary>
    /// Blazor fills this from an enclosing cascading value of type BTNodeEditorHostContext; it
    /// stays null when no ancestor supplies one.
    /// </summary>
    [CascadingParameter]
    public BTNodeEditorHostContext HostContext { get; set; }
    
    /// <summary>
    /// Holds view state on the component only; it is not kept on the node.
    /// </summary>
    public bool StatusPanelExpanded { get; set; }
}

[BlazorView(ViewTypeKey = "BehaviorTreeNodeIconTemplate")]
public class ExecuteScriptNodeIcon: BlazorReactiveComponent<ExecuteScriptNode>;

[BlazorView(ViewTypeKey = "BehaviorTreeNodeDescriptionTemplate")]
public class ExecuteScriptNodeDescription : BlazorReactiveComponent<ExecuteScriptNode>;
