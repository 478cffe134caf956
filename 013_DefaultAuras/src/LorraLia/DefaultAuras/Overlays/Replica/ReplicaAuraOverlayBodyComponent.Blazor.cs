namespace LorraLia.DefaultAuras.Overlays.Replica;

public partial class ReplicaAuraOverlayBodyComponent : BlazorReactiveComponent<IReplicaAuraOverlay>
{
}
