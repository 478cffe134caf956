using BlazorMonacoEditor;
using Microsoft.CodeAnalysis;

namespace LorraLia.Blazor.Shared.CodeEditor.Services;

/// <summary>
/// Code actions of the script editor: keeps which document each text model shows. It offers no code action and shows
/// no marker: the editor library's code-action and marker contracts (ICodeActionProvider, IMonacoInterop) are
/// stand-ins without members here (see the README).
/// </summary>
public sealed class RoslynCodeActionProvider : IRoslynCodeActionProvider
{
    private readonly RoslynDocumentBindings documents = new();

    public Task SetDocument(Workspace workspace, DocumentId documentId, MonacoEditorId editorId, TextModelId? textModelId = null)
    {
        documents.SetCurrent(workspace, documentId);
        return Task.CompletedTask;
    }

    public IDisposable RegisterDocument(Uri modelUri, Workspace workspace, DocumentId documentId, MonacoEditorId editorId)
    {
        return documents.Register(modelUri.ToString(), workspace, documentId);
    }

    public IDisposable RegisterDocument(Workspace workspace, DocumentId documentId, MonacoEditorId editorId, TextModelId textModelId)
    {
        return documents.Register(textModelId.Value, workspace, documentId);
    }

    public Task Clear()
    {
        documents.Clear();
        return Task.CompletedTask;
    }

    public Task Register()
    {
        return Task.CompletedTask;
    }

    public Task UpdateMarkers(IReadOnlyList<Diagnostic> diagnostics)
    {
        return Task.CompletedTask;
    }

    public Task UpdateMarkers(Workspace workspace, DocumentId documentId, MonacoEditorId editorId, Uri modelUri, IReadOnlyList<Diagnostic> diagnostics)
    {
        return Task.CompletedTask;
    }

    public Task UpdateMarkers(Workspace workspace, DocumentId documentId, MonacoEditorId editorId, TextModelId textModelId, IReadOnlyList<Diagnostic> diagnostics)
    {
        return Task.CompletedTask;
    }

    public ValueTask DisposeAsync()
    {
        return new ValueTask(Clear());
    }
}
