/*
 * Script property editor context: its script and whole or per-tab read-only checks.
 */
using LorraLia.Repl;

namespace LorraLia.Blazor.Shared.ScriptPropertyEditor;

public interface ISPEContext
{
    IAuraScript Script { get; }
    
    bool IsReadOnly { get; }

    bool IsTabReadOnly(ScriptPropertyEditorTabKind tab);
}
