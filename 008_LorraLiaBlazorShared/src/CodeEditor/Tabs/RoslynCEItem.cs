using BlazorMonacoEditor.Scaffolding;
using LorraLia.Repl;
using Microsoft.CodeAnalysis;

namespace LorraLia.Blazor.Shared.CodeEditor.Tabs;

/// <summary>
/// Code editor item based on Roslyn: one document (or additional document) of the script's projects, shown in the
/// editor through its text model; the script's own document can be neither renamed nor removed.
/// </summary>
public class RoslynCEItem : CEItemBase
{
    public RoslynCEItem(CsharpCodeEditor parent, TextDocument document) : base(parent)
    {
        DocumentId = document.Id;
        Name = document.Name;
        Path = document.FilePath ?? document.Name;
        FullPath = Path;
        TextModel = new TextModel { Path = Path };
        ReadOnly = document.Id == parent.Script?.ScriptDocumentId ? CodeEditorReadonlyState.NoRename : CodeEditorReadonlyState.None;
    }

    public DocumentId DocumentId { get; }

    /// <summary>
    /// The text shown in the editor; the language services know the document by this model's id.
    /// </summary>
    public TextModel TextModel { get; }
}
