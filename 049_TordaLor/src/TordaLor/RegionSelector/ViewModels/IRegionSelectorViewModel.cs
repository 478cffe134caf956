using System;
using System.Drawing;
using System.Threading.Tasks;
using TordaLor.Native;

namespace TordaLor.RegionSelector.ViewModels;

/// <summary>
/// The overlay on which the user marks a screen rectangle.
/// </summary>
public interface IRegionSelectorViewModel : IOverlayViewModel
{
    bool IsVisible { get; set; }

    /// <summary>
    /// Screen area the overlay covers, in screen pixels.
    /// </summary>
    Rectangle NativeBounds { get; set; }

    /// <summary>
    /// Shows the overlay until the returned handle is disposed.
    /// </summary>
    IDisposable Show();

    Task<RegionSelectorResult> StartSelection(Size minSelection);
}
