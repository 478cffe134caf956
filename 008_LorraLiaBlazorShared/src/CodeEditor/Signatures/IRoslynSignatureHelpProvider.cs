/*
 * Signature-help provider for Monaco backed by Roslyn; a document is set directly or registered by
 * model Uri or text model id, with Clear and async disposal.
 */
using BlazorMonacoEditor;
using BlazorMonacoEditor.Services;
using Microsoft.CodeAnalysis;

namespace LorraLia.Blazor.Shared.CodeEditor.Signatures;

public interface IRoslynSignatureHelpProvider : ISignatureHelpProvider, IAsyncDisposable
{
    Task Register();
    Task SetDocument(Workspace workspace, DocumentId documentId);

    IDisposable RegisterDocument(Uri modelUri, Workspace workspace, DocumentId documentId);
    IDisposable RegisterDocument(Workspace workspace, DocumentId documentId, TextModelId textModelId);
    
    Task Clear();    
}
