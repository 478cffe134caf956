namespace LorraLia.DefaultAuras.Prism;

[BlazorView(DataContextType = typeof(DefaultAurasSettingsViewModel))]
public partial class DefaultAurasSettingsComponent : BlazorReactiveComponent
{
}
