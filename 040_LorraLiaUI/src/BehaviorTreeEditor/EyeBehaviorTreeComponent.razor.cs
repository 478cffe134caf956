/*
 * Pushes the behavior tree root of the DataContext into an injected editor whenever parameters are
 * set, and disposes that editor together with the component.
 */
using System.Reactive.Linq;
using LorraLia.BehaviorTree;
using LorraLia.Shared;
using LorraLia.Shared.ViewModels;
using JetBrains.Annotations;
using Microsoft.AspNetCore.Components;
using TordaLor.Blazor;

namespace LorraLia.UI.BehaviorTreeEditor;

/// <summary>
/// Shows a behavior tree of the aura tree (the DataContext) in the behavior-tree editor.
/// </summary>
public partial class EyeBehaviorTreeComponent : BlazorReactiveComponent
{
    [Inject]
    public IReactiveBehaviorTreeEditor Editor { get; init; }

    protected override void OnParametersSet()
    {
        base.OnParametersSet();
        var root = (DataContext as IBehaviorTree)?.BehaviorTreeRoot as IBehaviorTreeRootNode;
        // Assigns only when the root instance changes. A DataContext that is not a behavior tree,
        // or a root that is not a root node, yields null.
        if (!ReferenceEquals(Editor.Root, root))
        {
            Editor.Root = root;
        }
    }

    public override async ValueTask DisposeAsync()
    {
        Editor.Dispose();
        await base.DisposeAsync();
    }
}
