namespace LorraLia.DefaultAuras.Triggers.Default;

[BlazorView(DataContextType = typeof(DefaultTrigger))]
public partial class DefaultTriggerComponent : BlazorReactiveComponent
{
}
