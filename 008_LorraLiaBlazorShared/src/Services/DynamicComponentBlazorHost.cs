using System;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace LorraLia.Blazor.Shared.Services;

/// <summary>
/// Root component that page scripts create by the identifier dynamic-component-host; it renders the
/// component whose assembly-qualified type name is given in ComponentType.
/// </summary>
public sealed class DynamicComponentBlazorHost : ComponentBase
{
    [Parameter]
    public string ComponentType { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        var type = string.IsNullOrEmpty(ComponentType) ? null : Type.GetType(ComponentType, throwOnError: true);
        if (type == null)
        {
            return;
        }

        builder.OpenComponent(0, type);
        builder.CloseComponent();
    }
}
