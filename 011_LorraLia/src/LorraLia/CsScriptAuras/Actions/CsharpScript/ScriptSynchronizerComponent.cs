using LorraLia.Scripting.Editor.Services;
using LorraLia.Shared.ViewModels;

namespace LorraLia.CsScriptAuras.Actions.CsharpScript;

/// <summary>
/// Shows script sync errors through the injected errors editor.
/// </summary>
public class ScriptSynchronizerComponent : BlazorReactiveComponent<AuraScriptSynchronizer>
{
    [Inject]
    public IHasErrorsEditor SyncErrorsEditor { get; init; }
}
