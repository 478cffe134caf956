/*
 * Declares a lockable aura overlay whose image comes from a settable binary resource reference.
 */
using LorraLia.Shared.Overlays;
using TordaLor.Modularity;
using TordaLor.Native;

namespace LorraLia.DefaultAuras.Overlays.Image;

public interface IImageAuraOverlay : IAuraOverlay, ICanBeLocked
{
    public BinaryResourceRef ImageData { get; set; }
}
