using Microsoft.JSInterop;

namespace TordaLor.Blazor.Services;

/// <summary>
/// The browser-side helpers over the JS runtime of the web view that hosts the components.
/// </summary>
public sealed class JsPoeBlazorUtils : IJsPoeBlazorUtils
{
    public JsPoeBlazorUtils(IJSRuntime jsRuntime)
    {
        JsRuntime = jsRuntime;
    }

    public IJSRuntime JsRuntime { get; }
}
