/*
 * Bundles one embedded resource document with display-ready strings for the script property
 * editor: name, path, resolvable name, size and modification text.
 */
using LorraLia.Repl.Visitors;

namespace LorraLia.Blazor.Shared.ScriptPropertyEditor;

public sealed class ScriptPropertyEditorEmbeddedResourceViewItem
{
    public EmbeddedResourceDocument Resource { get; }
    public string Name { get; }
    public string Path { get; }
    public string ResolvableName { get; }
    public string SizeText { get; }
    public string LastModifiedText { get; }
    /// <summary>
    /// Both previews are nullable, so consumers must handle text, image, or neither.
    /// </summary>
    public string? PreviewText { get; }
    public string? ImagePreviewDataUrl { get; }
}
