/*
 * Declares the editor, icon and description views for a fixed-status node. The editor and
 * description each turn a nullable NodeStatus into a nullable flag through ToIsActive.
 */
using LorraLia.BehaviorTree.Nodes;
using LorraLia.BehaviorTree.Nodes.Conditions;
using JetBrains.Annotations;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using TordaLor.Blazor;
using TordaLor.Blazor.Controls;
using TordaLor.Blazor.Services;

namespace LorraLia.BehaviorTree.Editor.Nodes;

[BlazorView(ViewTypeKey = "BehaviorTreeNodeEditorTemplate")]
public partial class FixedStatusNodeEditor : BlazorReactiveComponent<FixedStatusNode>
{
    /// <summary>
    /// Maps null to null, Success to true and any other status to false, so a missing status stays
    /// distinct from a non-success one.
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

[BlazorView(ViewTypeKey = "BehaviorTreeNodeIconTemplate")]
public class FixedStatusNodeIcon : BlazorReactiveComponent<FixedStatusNode>;

[BlazorView(ViewTypeKey = "BehaviorTreeNodeDescriptionTemplate")]
public class FixedStatusNodeDescription : BlazorReactiveComponent<FixedStatusNode>
{
    /// <summary>
    /// Same mapping as the editor's ToIsActive: null stays null and only Success gives true.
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
