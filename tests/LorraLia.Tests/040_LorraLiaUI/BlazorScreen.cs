using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components.WebView.Wpf;
using TordaLor.Blazor.Prism;
using Unity;

namespace LorraLia.Tests.UI;

/// <summary>
/// Renders a component to HTML as the desktop program's web view does (the web-view stand-in's render path), with the
/// services BlazorContentControl gives it: BlazorServiceCollection.Instance's, then the container's.
/// </summary>
public static class BlazorScreen
{
    public static Task<string> RenderAsync<TComponent>(IUnityContainer container, IDictionary<string, object> parameters = null)
    {
        return RenderAsync(container, typeof(TComponent), parameters);
    }

    public static async Task<string> RenderAsync(IUnityContainer container, Type componentType, IDictionary<string, object> parameters = null)
    {
        using var services = new BlazorServiceProvider(BlazorServiceCollection.Instance, container);
        return await BlazorWebViewRenderer.RenderAsync(services, componentType, parameters);
    }
}
