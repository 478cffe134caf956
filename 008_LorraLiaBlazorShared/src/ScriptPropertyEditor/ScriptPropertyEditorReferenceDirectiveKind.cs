namespace LorraLia.Blazor.Shared.ScriptPropertyEditor;

/// <summary>
/// Whether a reference names an assembly or points to a file path.
/// </summary>
public enum ScriptPropertyEditorReferenceDirectiveKind
{
    AssemblyName,
    AssemblyPath,
}
