/*
 * Blazor view bound to DependenciesGraphAuraOverlayViewModel that calls Update again whenever its
 * data context changes.
 */
using TordaLor.Blazor;
using TordaLor.Blazor.Services;
using TordaLor.Scaffolding;

namespace LorraLia.DefaultAuras.Overlays.Graph;

[BlazorView(DataContextType = typeof(DependenciesGraphAuraOverlayViewModel))]
public class DependenciesGraphAuraOverlayComponent : BlazorReactiveComponent
{
    protected override void OnInitialized()
    {
        base.OnInitialized();
            
        // Each data-context change triggers Update, and the subscription is kept in Anchors.
        DataContextProperty.SubscribeAsync(_ => Update()).AddTo(Anchors);
        // The direct call renders the current state without waiting for a change.
        Update();
    }
}
