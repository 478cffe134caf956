using LorraLia.DefaultAuras.Triggers.WinActive;

namespace LorraLia.Blazor.Shared.Preview.Triggers;

public partial class WinActiveTriggerPreview : AuraPreviewComponent<WinActiveTriggerProperties>
{
}
