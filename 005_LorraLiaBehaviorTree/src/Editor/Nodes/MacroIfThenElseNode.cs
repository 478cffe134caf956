/*
 * Declares only the icon and description views for a macro if-then-else node, each a reactive
 * component registered under its behavior-tree template view key.
 */
using LorraLia.BehaviorTree.Nodes.Macro;
using JetBrains.Annotations;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using TordaLor.Blazor;
using TordaLor.Blazor.Controls;
using TordaLor.Blazor.Services;

namespace LorraLia.BehaviorTree.Editor.Nodes;

[BlazorView(ViewTypeKey = "BehaviorTreeNodeIconTemplate")]
public class MacroIfThenElseNodeIcon: BlazorReactiveComponent<MacroIfThenElseNode>;

[BlazorView(ViewTypeKey = "BehaviorTreeNodeDescriptionTemplate")]
public class MacroIfThenElseNodeDescription : BlazorReactiveComponent<MacroIfThenElseNode>;
