using LorraLia.CsScriptAuras.Scaffolding;
using LorraLia.Scripting.Editor.Services;

namespace LorraLia.CsScriptAuras.Actions.CsharpScript;

/// <summary>
/// Editor of a C# script action, shown by CsharpActionEditorComponent.
/// </summary>
public sealed class CsharpScriptActionEditor : CsharpScriptEditorBase<ICsharpScriptAction>
{
    public CsharpScriptActionEditor(AuraScriptSynchronizer synchronizer) : base(synchronizer)
    {
    }
}
