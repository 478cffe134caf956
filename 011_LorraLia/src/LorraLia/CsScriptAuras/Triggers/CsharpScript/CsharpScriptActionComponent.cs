using LorraLia.CsScriptAuras.Actions.CsharpScript;
using JetBrains.Annotations;
using TordaLor.Blazor;
using TordaLor.Blazor.Services;

namespace LorraLia.CsScriptAuras.Triggers.CsharpScript;

/// <summary>
/// Action view that sits in the trigger namespace despite its folder: shows the action's editor
/// (CsharpScriptActionEditor, through the editor's view).
/// </summary>
[BlazorView(DataContextType = typeof(CsharpScriptAction))]
public partial class CsharpScriptActionComponent : BlazorReactiveComponent
{
    [Inject]
    public CsharpScriptActionEditor Editor { get; init; }

    protected override void OnParametersSet()
    {
        base.OnParametersSet();
        Editor.Source = DataContext as ICsharpScriptAction;
    }

    public override async ValueTask DisposeAsync()
    {
        Editor.Dispose();
        await base.DisposeAsync();
    }
}
