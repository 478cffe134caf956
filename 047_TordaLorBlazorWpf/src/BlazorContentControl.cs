using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Microsoft.AspNetCore.Components.WebView.Wpf;
using TordaLor.Blazor.Prism;
using TordaLor.Blazor.Services;
using Unity;

namespace TordaLor.Blazor.Wpf;

/// <summary>
/// Hosts a Blazor root component in WPF through the Blazor web view: ViewType with the control's DataContext as its
/// DataContext, or, without a ViewType, the view the view repository holds for the DataContext (under ViewTypeKey). The
/// components get BlazorServiceCollection.Instance's services, then the container's (bindable, e.g. in a data template).
/// </summary>
public class BlazorContentControl : ContentControl, IBlazorContentControl
{
    public BlazorContentControl()
    {
        Loaded += (_, _) => Show();
    }

    public static readonly DependencyProperty ContainerProperty =
        DependencyProperty.Register(nameof(Container), typeof(IUnityContainer), typeof(BlazorContentControl));

    public IUnityContainer Container
    {
        get => (IUnityContainer) GetValue(ContainerProperty);
        set => SetValue(ContainerProperty, value);
    }

    public Type ViewType { get; set; }

    public string ViewTypeKey { get; set; }

    private void Show()
    {
        if (Content != null || Container == null)
        {
            return;
        }

        BlazorUtilities.Host = this;
        var webView = new BlazorWebView
        {
            HostPage = "index.html",
            Services = new BlazorServiceProvider(BlazorServiceCollection.Instance, Container)
        };
        webView.RootComponents.Add(new RootComponent
        {
            Selector = "#app",
            ComponentType = ViewType ?? typeof(BlazorContentPresenter),
            Parameters = ViewType == null
                ? new Dictionary<string, object> { { nameof(BlazorContentPresenter.Content), DataContext }, { nameof(BlazorContentPresenter.ViewTypeKey), ViewTypeKey } }
                : new Dictionary<string, object> { { nameof(BlazorReactiveComponent.DataContext), DataContext } }
        });
        Content = webView;
    }
}
