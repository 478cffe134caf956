/*
 * Content for image overlays, exposing a read-only WPF bitmap image.
 */
namespace LorraLia.DefaultAuras.Overlays.Image;

public class ImageAuraOverlayContent : AuraOverlayContentBase<IImageAuraOverlay>
{
    public System.Windows.Media.Imaging.BitmapSource Image { get; }
}
