namespace LorraLia.DefaultAuras.Overlays.BehaviorTree;

/// <summary>
/// Content of the behaviour tree overlay window; hands its overlay to BehaviorTreeAuraOverlayBodyComponent.
/// </summary>
internal sealed class BehaviorTreeAuraOverlayViewModel : DisposableReactiveObject
{
    public BehaviorTreeAuraOverlayViewModel(IBehaviorTreeAuraOverlay overlay)
    {
        Overlay = overlay;
    }

    public IBehaviorTreeAuraOverlay Overlay { get; }
}
