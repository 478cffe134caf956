namespace LorraLia.DefaultAuras.Triggers.HotkeyIsActive;

[BlazorView(DataContextType = typeof(HotkeyIsActiveTrigger), ViewTypeKey = "BehaviorTreeNodeEditorTemplate")]
public partial class BTHotkeyIsActiveTrigger : BlazorReactiveComponent<IHotkeyIsActiveTrigger>
{
}
