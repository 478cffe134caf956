/*
 * Immutable record grouping an editor id, model URI, caret position and caret offset; every
 * property is required and can be set only during initialization.
 */
namespace BlazorMonacoEditor.Scaffolding;

using BlazorMonacoEditor.Interop;

public sealed record MonacoActionArgs
{
    public required MonacoEditorId EditorId
    {
        get;
        init;
    }

    public required MonacoUri ModelUri
    {
        get;
        init;
    }

    public required MonacoPosition CaretPosition
    {
        get;
        init;
    }

    public required int CaretOffset
    {
        get;
        init;
    }
}
