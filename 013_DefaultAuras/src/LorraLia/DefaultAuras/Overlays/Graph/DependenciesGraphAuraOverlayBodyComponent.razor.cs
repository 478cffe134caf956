using TordaLor.Blazor;
using TordaLor.Scaffolding;

namespace LorraLia.DefaultAuras.Overlays.Graph;

/// <summary>
/// Body view of the graph overlay, bound to the overlay interface rather than a view model: shown in its overlay window
/// (the number of linked auras, the graph itself is not drawn yet).
/// </summary>
[BlazorView(ViewTypeKey = AuraOverlayWindowViewModel.BodyViewKey)]
public partial class DependenciesGraphAuraOverlayBodyComponent : BlazorReactiveComponent<IDependenciesGraphAuraOverlay>
{
    protected override void OnInitialized()
    {
        base.OnInitialized();
            
        // Re-render whenever the data context is replaced; the subscription is disposed with
        // Anchors.
        DataContextProperty.SubscribeAsync(_ => Update()).AddTo(Anchors);
        // Render once now, since the subscription does not cover the initial context.
        Update();
    }
}
