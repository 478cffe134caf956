// Stand-in for the render path of the WPF Blazor web view (Microsoft.AspNetCore.Components.WebView.Wpf is not
// served): the root component is created, injected and rendered to HTML by Blazor's HtmlRenderer over the given
// services. No WPF type is used here, so the same path runs on any OS.
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using Microsoft.JSInterop;

namespace Microsoft.AspNetCore.Components.WebView.Wpf;

public static class BlazorWebViewRenderer
{
    /// <summary>
    /// Renders the component of the given type with the given parameters and returns its HTML.
    /// </summary>
    public static async Task<string> RenderAsync(IServiceProvider services, Type componentType, IDictionary<string, object> parameters = null)
    {
        var loggerFactory = services.GetService<ILoggerFactory>() ?? NullLoggerFactory.Instance;
        await using var renderer = new HtmlRenderer(services, loggerFactory);
        return await renderer.Dispatcher.InvokeAsync(async () =>
        {
            var root = await renderer.RenderComponentAsync(componentType, parameters == null ? ParameterView.Empty : ParameterView.FromDictionary(parameters));
            await root.QuiescenceTask;
            return root.ToHtmlString();
        });
    }
}

/// <summary>
/// The JS runtime the web view gives its components: there is no browser behind it, so each call fails with
/// a JSException.
/// </summary>
public sealed class WebViewJSRuntime : IJSRuntime
{
    public ValueTask<TValue> InvokeAsync<TValue>(string identifier, object[] args)
    {
        return InvokeAsync<TValue>(identifier, CancellationToken.None, args);
    }

    public ValueTask<TValue> InvokeAsync<TValue>(string identifier, CancellationToken cancellationToken, object[] args)
    {
        return ValueTask.FromException<TValue>(new JSException($"No browser hosts this web view, '{identifier}' is not run"));
    }
}
