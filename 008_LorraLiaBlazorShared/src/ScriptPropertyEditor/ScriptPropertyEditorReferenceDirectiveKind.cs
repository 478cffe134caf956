namespace LorraLia.Blazor.Shared.ScriptPropertyEditor;

/// <summary>
/// Whether a reference names an assembly or points to a file path, and whether its directive is
/// #import or #r.
/// </summary>
public enum ScriptPropertyEditorReferenceDirectiveKind
{
    AssemblyName,
    AssemblyPath,
    Import,
    Reference,
}
