/*
 * Hover provider for Monaco backed by Roslyn workspaces; documents are bound by model Uri or text
 * model id, and each registration returns a disposable handle.
 */
using BlazorMonacoEditor;
using BlazorMonacoEditor.Services;
using Microsoft.CodeAnalysis;

namespace LorraLia.Blazor.Shared.CodeEditor.Hover;

public interface IRoslynHoverProvider : IHoverProvider, IAsyncDisposable
{
    Task SetDocument(Workspace workspace, DocumentId documentId);

    IDisposable RegisterDocument(Uri modelUri, Workspace workspace, DocumentId documentId);
    IDisposable RegisterDocument(Workspace workspace, DocumentId documentId, TextModelId textModelId);
    
    Task Clear();

    Task Register();
}
