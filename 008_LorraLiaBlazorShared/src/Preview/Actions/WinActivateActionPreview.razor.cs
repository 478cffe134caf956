using LorraLia.DefaultAuras.Actions.WinActivate;

namespace LorraLia.Blazor.Shared.Preview.Actions;

public partial class WinActivateActionPreview : AuraPreviewComponent<WinActivateActionProperties>
{
}
