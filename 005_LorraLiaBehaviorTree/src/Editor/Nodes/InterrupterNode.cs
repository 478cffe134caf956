/*
 * Declares three views bound to an interrupter node: an editor, an icon and a description. Each is
 * tagged with the BlazorView key of the behavior-tree template slot it fills.
 */
using LorraLia.BehaviorTree.Nodes.Decorators;
using JetBrains.Annotations;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using TordaLor.Blazor;
using TordaLor.Blazor.Controls;
using TordaLor.Blazor.Services;
using LorraLia.BehaviorTree.Nodes;

namespace LorraLia.BehaviorTree.Editor.Nodes;

[BlazorView(ViewTypeKey = "BehaviorTreeNodeEditorTemplate")]
public partial class InterrupterNodeEditor : BlazorReactiveComponent<InterrupterNode>;

[BlazorView(ViewTypeKey = "BehaviorTreeNodeIconTemplate")]
public class InterrupterNodeIcon: BlazorReactiveComponent<InterrupterNode>;

[BlazorView(ViewTypeKey = "BehaviorTreeNodeDescriptionTemplate")]
public class InterrupterNodeDescription : BlazorReactiveComponent<InterrupterNode>;
