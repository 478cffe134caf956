using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;
using DynamicData;
using ReactiveUI;
using TordaLor.Scaffolding;
using LorraLia.BehaviorTree.Scaffolding;
using Microsoft.AspNetCore.Components;
using TordaLor.Blazor;
using TordaLor.Blazor.Services;

namespace LorraLia.BehaviorTree;

[BlazorView]
public partial class ReactiveBehaviorTreeEditor : BlazorReactiveComponent<IReactiveBehaviorTreeEditor>
{
    /// <summary>
    /// The view is drawn again when the editor opens another tree, selects or maximizes another node, and when the nodes of
    /// the open tree change.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();
        // The outer Switch replaces the watch whenever the data context changes, and the inner
        // Switch drops the previous tree's change stream once another tree is selected. StartWith
        // makes each newly chosen tree cause one Update at once, before any node change arrives; a
        // null context or null tree emits a single value through Observable.Return, so the view
        // still redraws. The subscription is added to Anchors so it lives only as long as those
        // anchors.
        DataContextProperty
            .Select(x => x == null
                ? Observable.Return(Unit.Default)
                : x.WhenAnyValue(y => y.SelectedBehaviorTree, y => y.SelectedNode, y => y.MaximizedNode, (tree, _, _) => tree)
                    .Select(tree => tree == null
                        ? Observable.Return(Unit.Default)
                        : tree.FlattenChildren.Connect().Select(_ => Unit.Default).StartWith(Unit.Default))
                    .Switch())
            .Switch()
            .Subscribe(_ => Update())
            .AddTo(Anchors);
    }

    protected override async Task OnAfterFirstRenderAsync()
    {
        await base.OnAfterFirstRenderAsync();
    }

    public override async ValueTask DisposeAsync()
    {
        await base.DisposeAsync();
    }
}
