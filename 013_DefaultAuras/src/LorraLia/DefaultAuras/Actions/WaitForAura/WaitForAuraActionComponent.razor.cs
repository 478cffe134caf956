/*
 * Blazor view whose data context type is WaitForAuraAction itself rather than a view model; its
 * initialization only calls the base component.
 */
using TordaLor.Blazor;
using TordaLor.Blazor.Services;

namespace LorraLia.DefaultAuras.Actions.WaitForAura;

[BlazorView(DataContextType = typeof(WaitForAuraAction))]
public partial class WaitForAuraActionComponent : BlazorReactiveComponent
{
    protected override void OnInitialized()
    {
        base.OnInitialized();
    }
}
