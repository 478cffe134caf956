/*
 * Overlay content model with a settable Blazor web view host, a read-only drawing canvas and an
 * observable stream of string redraw requests.
 */
using System;
using LorraLia.Controls.Overlay.ViewModels;
using LorraLia.Shared.ScreenOverlay;
using TordaLor.Blazor.Wpf;

namespace LorraLia.UI.ScreenOverlay;

public sealed class OnScreenOverlayContent : AuraOverlayContentBase
{
    public BlazorContentControl WebView { get; set; }

    public IOnScreenCanvas Canvas { get; }
    
    public IObservable<string> RedrawRequests { get; }
}
