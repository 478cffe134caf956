namespace LorraLia.DefaultAuras.Overlays.Image;

[BlazorView(DataContextType = typeof(ImageAuraOverlay))]
public partial class ImageAuraOverlayComponent : BlazorReactiveComponent
{
}
