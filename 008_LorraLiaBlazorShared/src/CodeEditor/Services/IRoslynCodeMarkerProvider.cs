/*
 * Declares a disposable contract, both synchronous and asynchronous, that binds a Roslyn workspace
 * document to a Monaco editor and can clear that binding.
 */
using System;
using System.Threading.Tasks;
using BlazorMonacoEditor;
using Microsoft.CodeAnalysis;

namespace LorraLia.Blazor.Shared.CodeEditor.Services;

[Obsolete(@"Not used - part of CodeAction provider because of quickfixes")]
public interface IRoslynCodeMarkerProvider : IAsyncDisposable, IDisposable
{
    Task Clear();

    Task SetDocument(
        Microsoft.CodeAnalysis.Workspace workspace,
        DocumentId documentId,
        MonacoEditorId editorId
    );
}
