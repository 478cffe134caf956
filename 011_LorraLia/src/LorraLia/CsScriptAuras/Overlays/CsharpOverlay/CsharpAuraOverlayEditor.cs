using LorraLia.CsScriptAuras.Scaffolding;
using LorraLia.Scripting.Editor.Services;

namespace LorraLia.CsScriptAuras.Overlays.CsharpOverlay;

/// <summary>
/// Editor of a C# script overlay, shown by CsharpOverlayComponent.
/// </summary>
public sealed class CsharpAuraOverlayEditor : CsharpScriptEditorBase<ICsharpAuraOverlay>
{
    public CsharpAuraOverlayEditor(AuraScriptSynchronizer synchronizer) : base(synchronizer)
    {
    }
}
