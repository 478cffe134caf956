/*
 * Declares the icon view for a subtree node: a reactive component over that node, registered under
 * the behavior-tree node icon view key.
 */
using System.Reactive;
using System.Reactive.Linq;
using LorraLia.BehaviorTree.Nodes;
using LorraLia.BehaviorTree.Nodes.ControlFlow;
using JetBrains.Annotations;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using TordaLor;
using TordaLor.Blazor;
using TordaLor.Blazor.Controls;
using TordaLor.Blazor.Services;
using ReactiveUI;

namespace LorraLia.BehaviorTree.Editor.Nodes;

[BlazorView(ViewTypeKey = "BehaviorTreeNodeIconTemplate")]
public class SubTreeNodeIcon: BlazorReactiveComponent<SubTreeNode>;
