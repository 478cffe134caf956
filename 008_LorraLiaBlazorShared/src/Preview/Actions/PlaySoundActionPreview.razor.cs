using LorraLia.DefaultAuras.Actions.PlaySound;

namespace LorraLia.Blazor.Shared.Preview.Actions;

public partial class PlaySoundActionPreview : AuraPreviewComponent<PlaySoundActionProperties>
{
}
