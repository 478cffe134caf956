namespace LorraLia.DefaultAuras.Triggers.Lifecycle;

[BlazorView(DataContextType = typeof(LifecycleTrigger))]
public partial class LifecycleTriggerComponent : BlazorReactiveComponent
{
}
