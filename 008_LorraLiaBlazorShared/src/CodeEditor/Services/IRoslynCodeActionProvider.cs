/*
 * Code-action provider for Monaco, bound to a Roslyn document and a specific editor, which also
 * pushes diagnostics into the editor as markers.
 */
using BlazorMonacoEditor;
using BlazorMonacoEditor.Services;
using Microsoft.CodeAnalysis;

namespace LorraLia.Blazor.Shared.CodeEditor.Services;

public interface IRoslynCodeActionProvider: ICodeActionProvider, IAsyncDisposable
{
    Task SetDocument(Workspace workspace, DocumentId documentId, MonacoEditorId editorId, TextModelId? textModelId = null);
    
    IDisposable RegisterDocument(Uri modelUri, Workspace workspace, DocumentId documentId, MonacoEditorId editorId);
    IDisposable RegisterDocument(Workspace workspace, DocumentId documentId, MonacoEditorId editorId, TextModelId textModelId);
    
    Task Clear();

    Task Register();
    
    /// <summary>
    /// The short overload takes only the diagnostics; the other two also name the workspace,
    /// document, editor and target model, by Uri or by text model id.
    /// </summary>
    Task UpdateMarkers(IReadOnlyList<Diagnostic> diagnostics);
    Task UpdateMarkers(Workspace workspace, DocumentId documentId, MonacoEditorId editorId, Uri modelUri, IReadOnlyList<Diagnostic> diagnostics);
    Task UpdateMarkers(Workspace workspace, DocumentId documentId, MonacoEditorId editorId, TextModelId textModelId, IReadOnlyList<Diagnostic> diagnostics);
}
