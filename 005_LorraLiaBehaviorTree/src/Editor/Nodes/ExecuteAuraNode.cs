/*
 * Declares the editor, icon and description component types for an execute-aura node, each a
 * reactive component bound to that node. The icon and description carry view keys for their
 * template slots.
 */
using LorraLia.BehaviorTree.Nodes.Actions;
using JetBrains.Annotations;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using TordaLor.Blazor;
using TordaLor.Blazor.Controls;
using TordaLor.Blazor.Services;

namespace LorraLia.BehaviorTree.Editor.Nodes;

public class ExecuteAuraNodeEditor : BlazorReactiveComponent<ExecuteAuraNode>;

[BlazorView(ViewTypeKey = "BehaviorTreeNodeIconTemplate")]
public class ExecuteAuraNodeIcon: BlazorReactiveComponent<ExecuteAuraNode>;

[BlazorView(ViewTypeKey = "BehaviorTreeNodeDescriptionTemplate")]
public class ExecuteAuraNodeDescription : BlazorReactiveComponent<ExecuteAuraNode>;
