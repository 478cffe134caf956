// Stand-in for the service registration of the WPF Blazor web view (package not served): the web view's JS runtime.
using Microsoft.AspNetCore.Components.WebView.Wpf;
using Microsoft.JSInterop;

namespace Microsoft.Extensions.DependencyInjection;

public static class BlazorWebViewServiceCollectionExtensions
{
    public static IServiceCollection AddWpfBlazorWebView(this IServiceCollection services)
    {
        services.AddScoped<IJSRuntime, WebViewJSRuntime>();
        return services;
    }
}
