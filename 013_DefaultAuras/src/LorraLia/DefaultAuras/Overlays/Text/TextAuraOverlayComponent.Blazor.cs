namespace LorraLia.DefaultAuras.Overlays.Text;

[BlazorView(DataContextType = typeof(TextAuraOverlay))]
public partial class TextAuraOverlayComponent : BlazorReactiveComponent
{
}
