using TordaLor.Blazor;
using TordaLor.Blazor.Services;

namespace LorraLia.DefaultAuras.Actions.LoadAura;

/// <summary>
/// Bound directly to LoadAuraAction, not to a separate view model.
/// </summary>
[BlazorView(DataContextType = typeof(LoadAuraAction))]
public partial class LoadAuraActionComponent : BlazorReactiveComponent
{
}
