using LorraLia.CsScriptAuras;
using LorraLia.CsScriptAuras.Actions.ExecuteScript;

namespace LorraLia.Blazor.Shared.Preview.Actions;

public partial class ExecuteScriptActionPreview : AuraPreviewComponent<ExecuteScriptActionProperties>
{
}
