using TordaLor.Blazor.Services;

namespace LorraLia.AdvancedAuras.Actions.SendToTelegram;

/// <summary>
/// Blazor view picked for a SendToTelegramAction data context via the BlazorView attribute.
/// </summary>
[BlazorView(DataContextType = typeof(SendToTelegramAction))]
public partial class SendToTelegramActionComponent : TordaLor.Blazor.BlazorReactiveComponent
{
}
