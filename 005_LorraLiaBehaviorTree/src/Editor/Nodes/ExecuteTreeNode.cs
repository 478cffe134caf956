using LorraLia.BehaviorTree.Nodes.Actions;
using JetBrains.Annotations;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using TordaLor.Blazor;
using TordaLor.Blazor.Controls;
using TordaLor.Blazor.Services;

namespace LorraLia.BehaviorTree.Editor.Nodes;

/// <summary>
/// Settings panel for a step that runs another tree; it has no code-behind members.
/// </summary>
[BlazorView(ViewTypeKey = "BehaviorTreeNodeEditorTemplate")]
public partial class ExecuteTreeNodeEditor : BlazorReactiveComponent<ExecuteTreeNode>;
   
/// <summary>
/// Icon view for the run-tree step, found through the icon template key.
/// </summary>
[BlazorView(ViewTypeKey = "BehaviorTreeNodeIconTemplate")]
public class ExecuteTreeNodeIcon: BlazorReactiveComponent<ExecuteTreeNode>;

/// <summary>
/// Description view for the run-tree step, found through the description template key.
/// </summary>
[BlazorView(ViewTypeKey = "BehaviorTreeNodeDescriptionTemplate")]
public class ExecuteTreeNodeDescription : BlazorReactiveComponent<ExecuteTreeNode>;
