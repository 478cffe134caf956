using System.Linq.Expressions;
using System.Reactive.Linq;
using LorraLia.DefaultAuras.Actions.WaitForAura;

namespace LorraLia.Blazor.Shared.Preview.Actions;

public partial class WaitForAuraActionPreview : AuraPreviewComponent<WaitForAuraActionProperties>
{

}
