// Stand-in for the WPF Blazor web view (Microsoft.AspNetCore.Components.WebView.Wpf is not served; no browser host
// is rebuilt): once loaded, it renders its root components through BlazorWebViewRenderer and shows the HTML.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;

namespace Microsoft.AspNetCore.Components.WebView.Wpf;

public class BlazorWebView : ContentControl
{
    private readonly WebBrowser browser = new();

    public BlazorWebView()
    {
        Content = browser;
        Loaded += async (_, _) => await Refresh();
    }

    public string HostPage { get; set; }

    public IServiceProvider Services { get; set; }

    public ObservableCollection<RootComponent> RootComponents { get; } = new();

    /// <summary>
    /// Renders the root components again and shows the result.
    /// </summary>
    public async System.Threading.Tasks.Task Refresh()
    {
        if (Services == null)
        {
            return;
        }

        var html = new System.Text.StringBuilder("<!DOCTYPE html><html><head><meta charset=\"utf-8\"/></head><body>");
        foreach (var component in RootComponents)
        {
            html.Append(await BlazorWebViewRenderer.RenderAsync(Services, component.ComponentType, component.Parameters));
        }
        html.Append("</body></html>");
        browser.NavigateToString(html.ToString());
    }
}

/// <summary>
/// A component the web view renders at its root, with its parameters.
/// </summary>
public class RootComponent
{
    public string Selector { get; set; }

    public Type ComponentType { get; set; }

    public IDictionary<string, object> Parameters { get; set; }
}
