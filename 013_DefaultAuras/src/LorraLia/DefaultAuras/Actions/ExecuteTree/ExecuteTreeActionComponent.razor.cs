/*
 * Blazor view bound to ExecuteTreeActionViewModel whose initialization override only calls the
 * base component.
 */
using TordaLor.Blazor;
using TordaLor.Blazor.Services;

namespace LorraLia.DefaultAuras.Actions.ExecuteTree;

[BlazorView(DataContextType = typeof(ExecuteTreeActionViewModel))]
public partial class ExecuteTreeActionComponent : BlazorReactiveComponent
{
    protected override void OnInitialized()
    {
        base.OnInitialized();
    }
}
