/*
 * Declares a Blazor reactive component for a BehaviorTreeRootNode, exposing a command wrapper for
 * removing an enabling condition and a read-only flag for hiding tree instructions.
 */
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using JetBrains.Annotations;
using Microsoft.AspNetCore.Components.Rendering;
using TordaLor.Blazor.Helpers;
using TordaLor.Blazor.Services;
using TordaLor.Blazor.Wpf;
using TordaLor.Scaffolding;
using Unity;
using TordaLor.Logging;

namespace LorraLia.BehaviorTree.Editor.Nodes;

public class BehaviorTreeRootNodeEditor : TordaLor.Blazor.BlazorReactiveComponent<BehaviorTreeRootNode>
{
    public ICommandWrapper RemoveEnablingCondition { get; }

    public bool HideTreeInstructions { get; }
}
