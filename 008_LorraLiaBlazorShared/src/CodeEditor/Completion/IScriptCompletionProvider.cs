/*
 * Declares one editor service that supplies completion, semantic tokens, inlay hints and
 * go-to-definition for scripts, reports its busy state as a stream, and hands back disposable
 * handles from workspace and document registrations.
 */
using BlazorMonacoEditor;
using BlazorMonacoEditor.Services;
using LorraLia.Repl;
using Microsoft.CodeAnalysis;
using TordaLor.Scaffolding;

namespace LorraLia.Blazor.Shared.CodeEditor.Completion;

public interface IScriptCompletionProvider :
    ICompletionProvider,
    ISemanticTokensProvider,
    IInlayHintsProvider,
    IDefinitionProvider,
    IAsyncDisposable
{
    IObservable<AnnotatedBoolean> WhenBusy { get; }

    IDisposable AddWorkspace(
        IAuraScript script
    );
    
    IDisposable RegisterDocument(
        Uri modelUri,
        IAuraScript script,
        DocumentId documentId
    );

    IDisposable RegisterDocument(
        TextModelId textModelId,
        IAuraScript script,
        DocumentId documentId
    );

    Task Register();
}
