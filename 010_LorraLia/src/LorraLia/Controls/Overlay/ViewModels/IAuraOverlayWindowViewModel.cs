/*
 * Extends IOverlayViewModel with read-only access to a window icon, an overlay window controller
 * and a movable flag.
 */
using System.Windows.Media.Imaging;
using LorraLia.Shared.Overlays;
using LorraLia.Shared.Services;
using TordaLor.Native;

namespace LorraLia.Controls.Overlay.ViewModels
{
    public interface IAuraOverlayWindowViewModel: IOverlayViewModel
    {
        BitmapSource Icon { get; }
        IOverlayWindowController OverlayController { get; }
        bool Movable { get; }
    }
}
