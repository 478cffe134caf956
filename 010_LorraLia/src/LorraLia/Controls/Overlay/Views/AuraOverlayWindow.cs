/*
 * Overlay window view whose settable Content property carries its view model.
 */
using LorraLia.Controls.Overlay.ViewModels;
using TordaLor.Native;

namespace LorraLia.Controls.Overlay.Views;

public sealed class AuraOverlayWindow : OverlayWindowView
{
    public IAuraOverlayWindowViewModel Content { get; set; }
}
