using System.Threading.Tasks;
using LorraLia.BehaviorTree.Scaffolding;
using Microsoft.AspNetCore.Components;
using TordaLor.Blazor;
using TordaLor.Blazor.Services;

namespace LorraLia.BehaviorTree;

[BlazorView]
public partial class ReactiveBehaviorTreeEditor : BlazorReactiveComponent<IReactiveBehaviorTreeEditor>
{
    /// <summary>
    /// Overrides only forward to the base, so lifecycle behaviour comes entirely from the reactive
    /// base component.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();
    }

    protected override async Task OnAfterFirstRenderAsync()
    {
        await base.OnAfterFirstRenderAsync();
    }

    /// <summary>
    /// Disposal must still reach the base so its subscriptions are released when the editor closes.
    /// </summary>
    public override async ValueTask DisposeAsync()
    {
        await base.DisposeAsync();
    }
}
