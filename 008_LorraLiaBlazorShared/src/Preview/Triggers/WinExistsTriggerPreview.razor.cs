using LorraLia.DefaultAuras.Triggers.WinExists;

namespace LorraLia.Blazor.Shared.Preview.Triggers;

public partial class WinExistsTriggerPreview : AuraPreviewComponent<WinExistsTriggerProperties>
{
}
