/*
 * Lets JavaScript create DynamicComponentBlazorHost instances through Blazor's JS component
 * registration.
 */
using Microsoft.AspNetCore.Components.Web;

namespace LorraLia.Blazor.Shared.Services;

public static class JSComponentConfigurationExtensions
{
    public static void AddDynamicComponents(this IJSComponentConfiguration configuration)
    {
        // JavaScript must use this exact identifier to render the component.
        configuration.RegisterForJavaScript<DynamicComponentBlazorHost>("dynamic-component-host");
    }
}
