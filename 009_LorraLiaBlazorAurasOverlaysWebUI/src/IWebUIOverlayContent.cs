/*
 * Describes overlay content hosting a Blazor control for a settable view type, with a Unity
 * container and an Activate call returning a bool.
 */
using System;
using LorraLia.Shared.ViewModels;
using TordaLor.Blazor.Wpf;
using TordaLor.Native;
using TordaLor.Scaffolding;
using Unity;

namespace LorraLia.BlazorAuras.Overlays.WebUI
{
    public interface IWebUIOverlayContent : IAuraOverlayContent
    {
        Type ViewType { get; set; }
        
        IBlazorContentControl ContentControl { get; set; }

        IUnityContainer Container { get; }

        bool Activate();
    }
}
