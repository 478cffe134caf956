using TordaLor.Blazor.Services;

namespace LorraLia.AdvancedAuras.Triggers.VolumeLevel;

/// <summary>
/// Blazor view picked for a VolumeLevelTrigger data context via the BlazorView attribute.
/// </summary>
[BlazorView(DataContextType = typeof(VolumeLevelTrigger))]
public partial class VolumeLevelTriggerComponent : TordaLor.Blazor.BlazorReactiveComponent
{
}
