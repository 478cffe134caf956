using TordaLor.Blazor;
using TordaLor.Scaffolding;

namespace LorraLia.DefaultAuras.Overlays.BehaviorTree;

/// <summary>
/// Body view of the behaviour tree overlay, bound to the overlay interface: shown in its overlay window (the node it
/// names, the tree itself is not drawn yet).
/// </summary>
[BlazorView(ViewTypeKey = AuraOverlayWindowViewModel.BodyViewKey)]
public partial class BehaviorTreeAuraOverlayBodyComponent : BlazorReactiveComponent<IBehaviorTreeAuraOverlay>
{
    protected override void OnInitialized()
    {
        base.OnInitialized();

        // Re-render whenever the data context is replaced; disposed with Anchors.
        DataContextProperty.SubscribeAsync(_ => Update()).AddTo(Anchors);
        // Render once for the current context, since the subscription does not cover it.
        Update();
    }
}
