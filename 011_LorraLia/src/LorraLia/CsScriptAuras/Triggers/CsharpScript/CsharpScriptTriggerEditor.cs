using LorraLia.CsScriptAuras.Scaffolding;
using LorraLia.Scripting.Editor.Services;

namespace LorraLia.CsScriptAuras.Triggers.CsharpScript;

/// <summary>
/// Editor of a C# script trigger, shown by CsharpTriggerEditorComponent.
/// </summary>
public sealed class CsharpScriptTriggerEditor : CsharpScriptEditorBase<ICsharpScriptTrigger>
{
    public CsharpScriptTriggerEditor(AuraScriptSynchronizer synchronizer) : base(synchronizer)
    {
    }
}
