namespace BlazorMonacoEditor.Interop;

/// <summary>
/// Kind of an <see cref="InlayHint"/>; serialized as the editor's numeric value.
/// </summary>
public enum InlayHintKind
{
    Type = 1,
    Parameter = 2
}
