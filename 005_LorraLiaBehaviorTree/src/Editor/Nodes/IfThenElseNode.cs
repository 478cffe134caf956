/*
 * Declares the editor, icon and description views for an if-then-else node, each a reactive
 * component over that node. Their BlazorView keys place them in the editor, icon and description
 * template slots.
 */
using LorraLia.BehaviorTree.Nodes.ControlFlow;
using JetBrains.Annotations;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using TordaLor.Blazor;
using TordaLor.Blazor.Controls;
using TordaLor.Blazor.Services;
using LorraLia.BehaviorTree.Nodes;

namespace LorraLia.BehaviorTree.Editor.Nodes;

[BlazorView(ViewTypeKey = "BehaviorTreeNodeEditorTemplate")]
public partial class IfThenElseNodeEditor : BlazorReactiveComponent<IfThenElseNode>;

[BlazorView(ViewTypeKey = "BehaviorTreeNodeIconTemplate")]
public class IfThenElseNodeIcon: BlazorReactiveComponent<IfThenElseNode>;

[BlazorView(ViewTypeKey = "BehaviorTreeNodeDescriptionTemplate")]
public class IfThenElseNodeDescription : BlazorReactiveComponent<IfThenElseNode>;
