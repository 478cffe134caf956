using LorraLia.Controls.Overlay.Models;
using LorraLia.Shared.Model;

namespace LorraLia.DefaultAuras.Overlays.Image;

/// <summary>
/// Overlay that shows a stored image, referenced through ImageData.
/// </summary>
internal sealed class ImageAuraOverlay : AuraOverlayBase<OverlayImageCoreProperties>, IImageAuraOverlay
{
    private BinaryResourceRef imageData;

    [AuraProperty]
    public BinaryResourceRef ImageData
    {
        get => imageData;
        set => RaiseAndSetIfChanged(ref imageData, value);
    }

    protected override void VisitLoad(OverlayImageCoreProperties source)
    {
        base.VisitLoad(source);
        ImageData = source.ImageData;
    }

    protected override void VisitSave(OverlayImageCoreProperties target)
    {
        base.VisitSave(target);
        target.ImageData = ImageData;
    }
}
