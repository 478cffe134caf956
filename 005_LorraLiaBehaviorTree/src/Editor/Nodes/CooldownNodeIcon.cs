using LorraLia.BehaviorTree.Nodes.ControlFlow;
using LorraLia.BehaviorTree.Nodes.Decorators;
using JetBrains.Annotations;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using TordaLor.Blazor.Controls;
using TordaLor.Blazor.Services;
using TordaLor.Blazor;

namespace LorraLia.BehaviorTree.Editor.Nodes;

/// <summary>
/// Registered under the icon template key, so the tree view can look this up as the icon for a
/// cooldown step.
/// </summary>
[BlazorView(ViewTypeKey = "BehaviorTreeNodeIconTemplate")]
public partial class CooldownNodeIcon: BlazorReactiveComponent<CooldownNode>;
