using System;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using DynamicData;
using LorraLia.BehaviorTree.Editor.Rete;
using LorraLia.Shared.Metadata;
using LorraLia.Shared.Triggers;
using Microsoft.AspNetCore.Components;
using TordaLor.Blazor;
using TordaLor.Blazor.Services;
using ReactiveUI;
using TordaLor.Scaffolding;

namespace LorraLia.BehaviorTree.Editor;

[BlazorView(IsForManualRegistrationOnly = true)]
public partial class BTTrigger : BlazorReactiveComponent<IAuraTrigger>
{
    [Parameter]
    public BehaviorTreeRootNode RootNode { get; set; }

    protected override void OnInitialized()
    {
        base.OnInitialized();
        // WhenAnyValue emits once at subscription, so TriggerIsEnabled reflects the current state
        // before any change; a trigger is enabled while it is not ignored.
        disposables.Add(
            ViewModel.WhenAnyValue(x => x.IsIgnored)
                .Select(x => !x)
                .SubscribeAsync(x => TriggerIsEnabled = x, Log.HandleUiException)
                .AddTo(Anchors));
    }

    /// <summary>
    /// Mirrors the view model's enabled flag; written only by the subscription above.
    /// </summary>
    public bool TriggerIsEnabled { get; set; }

    public bool IsRemoving { get; set; }
}
