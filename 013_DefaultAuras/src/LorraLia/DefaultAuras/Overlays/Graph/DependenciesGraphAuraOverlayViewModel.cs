namespace LorraLia.DefaultAuras.Overlays.Graph;

/// <summary>
/// Content of the graph overlay window; hands its overlay to DependenciesGraphAuraOverlayBodyComponent.
/// </summary>
internal sealed class DependenciesGraphAuraOverlayViewModel : DisposableReactiveObject
{
    public DependenciesGraphAuraOverlayViewModel(IDependenciesGraphAuraOverlay overlay)
    {
        Overlay = overlay;
    }

    public IDependenciesGraphAuraOverlay Overlay { get; }
}
