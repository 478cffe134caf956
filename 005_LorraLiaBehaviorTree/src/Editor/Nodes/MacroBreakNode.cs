/*
 * Declares the editor, icon and description views for a macro-break node. Each is a reactive
 * component over that node, tagged with the view key of its template slot.
 */
using LorraLia.BehaviorTree.Nodes.Macro;
using JetBrains.Annotations;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using TordaLor.Blazor;
using TordaLor.Blazor.Controls;
using TordaLor.Blazor.Services;

namespace LorraLia.BehaviorTree.Editor.Nodes;

[BlazorView(ViewTypeKey = "BehaviorTreeNodeEditorTemplate")]
public partial class MacroBreakNodeEditor : BlazorReactiveComponent<MacroBreakNode>;

[BlazorView(ViewTypeKey = "BehaviorTreeNodeIconTemplate")]
public class MacroBreakNodeIcon: BlazorReactiveComponent<MacroBreakNode>;

[BlazorView(ViewTypeKey = "BehaviorTreeNodeDescriptionTemplate")]
public class MacroBreakNodeDescription : BlazorReactiveComponent<MacroBreakNode>;
