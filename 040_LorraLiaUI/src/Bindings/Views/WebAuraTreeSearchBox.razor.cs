/*
 * Search box component bound to the aura tree adapter; its first-render hook only runs the base
 * behavior.
 */
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using TordaLor.Blazor;
using TordaLor.Blazor.Controls;
using LorraLia.Shared.Bindings;
using TordaLor.Scaffolding;
using Unity;

namespace LorraLia.UI.Bindings.Views;

public partial class WebAuraTreeSearchBox : BlazorReactiveComponent<IWebAuraTreeAdapter>
{
    protected override Task OnAfterFirstRenderAsync()
    {
        return base.OnAfterFirstRenderAsync();
    }
}
