using TordaLor.Blazor;
using TordaLor.Blazor.Services;

namespace LorraLia.DefaultAuras.Actions.Delay;

/// <summary>
/// Registered as the view for DelayActionViewModel; all rendering comes from markup.
/// </summary>
[BlazorView(DataContextType = typeof(DelayActionViewModel))]
public partial class DelayActionComponent : BlazorReactiveComponent
{
}
