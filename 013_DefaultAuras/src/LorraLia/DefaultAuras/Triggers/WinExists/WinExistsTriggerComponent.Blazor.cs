/*
 * Editor view for a window-exists trigger; initialization adds nothing beyond the base setup.
 */
namespace LorraLia.DefaultAuras.Triggers.WinExists;

[BlazorView(DataContextType = typeof(WinExistsTrigger))]
public partial class WinExistsTriggerComponent : BlazorReactiveComponent
{
    protected override void OnInitialized()
    {
        base.OnInitialized();
    }
}
