/*
 * Blazor view bound through its BlazorView attribute to ExecuteAuraActionViewModel; its
 * initialization override only calls the base reactive component and adds nothing of its own.
 */
using LorraLia.Shared.Services;
using JetBrains.Annotations;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using TordaLor.Blazor;
using TordaLor.Blazor.Services;
using TordaLor.UI;

namespace LorraLia.DefaultAuras.Actions.ExecuteAura;

[BlazorView(DataContextType = typeof(ExecuteAuraActionViewModel))]
public partial class ExecuteAuraActionComponent : BlazorReactiveComponent
{
    protected override void OnInitialized()
    {
        base.OnInitialized();
    }
}
