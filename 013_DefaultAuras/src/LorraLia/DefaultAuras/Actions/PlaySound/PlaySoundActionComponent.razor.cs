/*
 * Blazor view bound to PlaySoundActionViewModel whose initialization override only calls the base
 * component.
 */
using TordaLor.Blazor;
using TordaLor.Blazor.Services;

namespace LorraLia.DefaultAuras.Actions.PlaySound;

[BlazorView(DataContextType = typeof(PlaySoundActionViewModel))]
public partial class PlaySoundActionComponent : BlazorReactiveComponent
{
    protected override void OnInitialized()
    {
        base.OnInitialized();
    }
}
