namespace LorraLia.DefaultAuras.Overlays.Replica;

[BlazorView(DataContextType = typeof(ReplicaAuraOverlay))]
public partial class ReplicaAuraOverlayComponent : BlazorReactiveComponent
{
}
