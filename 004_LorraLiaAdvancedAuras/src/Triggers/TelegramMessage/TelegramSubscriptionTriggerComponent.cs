using TordaLor.Blazor.Services;

namespace LorraLia.AdvancedAuras.Triggers.TelegramMessage;

/// <summary>
/// Blazor view picked for a TelegramSubscriptionTrigger data context via the BlazorView attribute.
/// </summary>
[BlazorView(DataContextType = typeof(TelegramSubscriptionTrigger))]
public partial class TelegramSubscriptionTriggerComponent : TordaLor.Blazor.BlazorReactiveComponent 
{
}
