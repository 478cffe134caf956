/*
 * Declares the icon view for an execute-macro node: a reactive component bound to that node and
 * registered under the behavior-tree node icon view key.
 */
using LorraLia.BehaviorTree.Nodes.Actions;
using JetBrains.Annotations;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using TordaLor.Blazor;
using TordaLor.Blazor.Controls;
using TordaLor.Blazor.Services;

namespace LorraLia.BehaviorTree.Editor.Nodes;

[BlazorView(ViewTypeKey = "BehaviorTreeNodeIconTemplate")]
public class ExecuteMacroNodeIcon: BlazorReactiveComponent<ExecuteMacroNode>;
