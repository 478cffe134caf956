using LorraLia.DefaultAuras.Actions.Delay;

namespace LorraLia.Blazor.Shared.Preview.Actions;

public partial class DelayActionPreview : AuraPreviewComponent<DelayActionProperties>
{
}
