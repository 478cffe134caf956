using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.WebView.Wpf;
using Microsoft.Extensions.Logging.Abstractions;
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

    /// <summary>
    /// Renders the component, makes the change on its dispatcher while it stays shown (as the web view keeps it) and
    /// returns its HTML as it has drawn itself since.
    /// </summary>
    public static async Task<string> RenderAfterChangeAsync<TComponent>(IUnityContainer container, IDictionary<string, object> parameters, Action change) where TComponent : IComponent
    {
        using var services = new BlazorServiceProvider(BlazorServiceCollection.Instance, container);
        await using var renderer = new HtmlRenderer(services, NullLoggerFactory.Instance);
        var root = await renderer.Dispatcher.InvokeAsync(() => renderer.RenderComponentAsync<TComponent>(ParameterView.FromDictionary(parameters)));
        await root.QuiescenceTask;
        await renderer.Dispatcher.InvokeAsync(change);
        return await renderer.Dispatcher.InvokeAsync(root.ToHtmlString);
    }
}
