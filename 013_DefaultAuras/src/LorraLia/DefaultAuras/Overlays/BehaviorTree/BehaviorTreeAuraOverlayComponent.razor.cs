/*
 * Blazor view bound to BehaviorTreeAuraOverlayViewModel that calls Update again whenever its data
 * context changes.
 */
using System.Drawing;
using System.Timers;
using Microsoft.AspNetCore.Components.Web;
using TordaLor.Blazor;
using TordaLor.Blazor.Services;
using TordaLor.Scaffolding;
using Size = System.Drawing.Size;

namespace LorraLia.DefaultAuras.Overlays.BehaviorTree;

[BlazorView(DataContextType = typeof(BehaviorTreeAuraOverlayViewModel))]
public class BehaviorTreeAuraOverlayComponent : BlazorReactiveComponent
{
    protected override void OnInitialized()
    {
        base.OnInitialized();

        // Each data-context change triggers Update, and the subscription is kept in Anchors with
        // the component's other subscriptions.
        DataContextProperty.SubscribeAsync(_ => Update()).AddTo(Anchors);
        // The direct call renders the current state without waiting for a change notification.
        Update();
    }
}
