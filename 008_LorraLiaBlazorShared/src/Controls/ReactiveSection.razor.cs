/*
 * Blazor component that takes a child content fragment as a parameter and leaves parameter
 * handling to its reactive base class.
 */
using Microsoft.AspNetCore.Components;
using TordaLor.Blazor;

namespace LorraLia.Blazor.Shared.Controls;

public class ReactiveSection : BlazorReactiveComponent
{
    [Parameter]
    public RenderFragment ChildContent { get; set; }

    protected override void OnParametersSet()
    {
        base.OnParametersSet();
    }
}
