/*
 * Blazor view bound to WinActivateActionViewModel whose initialization override only calls the
 * base component.
 */
using TordaLor.Blazor;
using TordaLor.Blazor.Services;

namespace LorraLia.DefaultAuras.Actions.WinActivate;

[BlazorView(DataContextType = typeof(WinActivateActionViewModel))]
public partial class WinActivateActionComponent : BlazorReactiveComponent
{
    protected override void OnInitialized()
    {
        base.OnInitialized();
    }
}
