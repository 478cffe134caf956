/*
 * Declares the editor, icon and description views for a macro-return node. The description adds
 * ToIsActive to turn a nullable NodeStatus into a nullable flag.
 */
using LorraLia.BehaviorTree.Nodes;
using LorraLia.BehaviorTree.Nodes.Macro;
using JetBrains.Annotations;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using TordaLor.Blazor;
using TordaLor.Blazor.Controls;
using TordaLor.Blazor.Services;

namespace LorraLia.BehaviorTree.Editor.Nodes;

[BlazorView(ViewTypeKey = "BehaviorTreeNodeEditorTemplate")]
public partial class MacroReturnNodeEditor: BlazorReactiveComponent<MacroReturnNode>;

[BlazorView(ViewTypeKey = "BehaviorTreeNodeIconTemplate")]
public class MacroReturnNodeIcon: BlazorReactiveComponent<MacroReturnNode>;

[BlazorView(ViewTypeKey = "BehaviorTreeNodeDescriptionTemplate")]
public class MacroReturnNodeDescription : BlazorReactiveComponent<MacroReturnNode>
{
    /// <summary>
    /// Null gives null, Success gives true and every other status gives false, keeping "no status"
    /// apart from a failure.
    /// </summary>
    public bool? ToIsActive(NodeStatus? status)
    {
        if (!status.HasValue)
        {
            return null;
        }
        return status.Value == NodeStatus.Success;
    }
}
