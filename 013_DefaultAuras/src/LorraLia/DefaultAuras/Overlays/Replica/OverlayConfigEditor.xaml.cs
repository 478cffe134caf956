namespace LorraLia.DefaultAuras.Overlays.Replica;

public partial class OverlayConfigEditor : ReactiveMetroWindow
{
}
