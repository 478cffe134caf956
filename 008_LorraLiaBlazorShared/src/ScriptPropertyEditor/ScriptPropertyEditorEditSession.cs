using LorraLia.Repl;

namespace LorraLia.Blazor.Shared.ScriptPropertyEditor;

/// <summary>
/// The editor is opened on a copy of a script that is being edited: the copy has no stored revision or
/// modification time yet.
/// </summary>
public sealed record ScriptPropertyEditorEditSession(IAuraScript Script);
