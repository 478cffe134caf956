namespace LorraLia.DefaultAuras.Triggers.HotkeyIsActive;

[BlazorView(DataContextType = typeof(HotkeyIsActiveTrigger))]
public partial class HotkeyIsActiveTriggerComponent : BlazorReactiveComponent
{
}
