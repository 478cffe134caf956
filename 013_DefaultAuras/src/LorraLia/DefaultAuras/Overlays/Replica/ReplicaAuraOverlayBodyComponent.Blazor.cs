namespace LorraLia.DefaultAuras.Overlays.Replica;

/// <summary>
/// Body of a replica overlay, shown in its overlay window: the window it copies (the copy itself is not drawn yet).
/// </summary>
[BlazorView(ViewTypeKey = AuraOverlayWindowViewModel.BodyViewKey)]
public partial class ReplicaAuraOverlayBodyComponent : BlazorReactiveComponent<IReplicaAuraOverlay>
{
}
