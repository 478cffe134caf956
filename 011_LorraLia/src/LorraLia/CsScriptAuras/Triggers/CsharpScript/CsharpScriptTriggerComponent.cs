using LorraLia.Shared.Services;
using JetBrains.Annotations;
using TordaLor.Blazor;
using TordaLor.Blazor.Services;

namespace LorraLia.CsScriptAuras.Triggers.CsharpScript;

/// <summary>
/// View for the trigger itself: shows its editor (CsharpScriptTriggerEditor, through the editor's view).
/// </summary>
[BlazorView(DataContextType = typeof(CsharpScriptTrigger))]
public partial class CsharpScriptTriggerComponent : BlazorReactiveComponent
{
    [Inject]
    public CsharpScriptTriggerEditor Editor { get; init; }

    protected override void OnParametersSet()
    {
        base.OnParametersSet();
        Editor.Source = DataContext as ICsharpScriptTrigger;
    }

    public override async ValueTask DisposeAsync()
    {
        Editor.Dispose();
        await base.DisposeAsync();
    }
}
