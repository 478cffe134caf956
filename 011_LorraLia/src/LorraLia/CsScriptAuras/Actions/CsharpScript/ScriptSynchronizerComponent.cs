/*
 * Blazor view for an aura script synchronizer that passes its data context to an injected errors
 * editor and disposes that editor with the component.
 */
using LorraLia.Scripting.Editor.Services;
using LorraLia.Shared.ViewModels;
using TordaLor.Blazor;

namespace LorraLia.CsScriptAuras.Actions.CsharpScript;

public partial class ScriptSynchronizerComponent : BlazorReactiveComponent<AuraScriptSynchronizer>
{
    [Inject]
    public IHasErrorsEditor SyncErrorsEditor { get; init; }

    protected override void OnParametersSet()
    {
        base.OnParametersSet();
        // Runs on every parameter change, so the errors editor follows whichever synchronizer is
        // bound.
        SyncErrorsEditor.Source = DataContext;
    }

    public override async ValueTask DisposeAsync()
    {
        SyncErrorsEditor.Dispose();
        await base.DisposeAsync();
    }
}
