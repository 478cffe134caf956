using System.Collections.Immutable;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using BlazorMonacoEditor;
using BlazorMonacoEditor.Interop;
using LorraLia.Blazor.Shared.CodeEditor.Services;
using LorraLia.Repl;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.Completion;
using TordaLor.Scaffolding;
using CompletionItem = BlazorMonacoEditor.Services.CompletionItem;

namespace LorraLia.Blazor.Shared.CodeEditor.Completion;

/// <summary>
/// Completions of the script editor from Roslyn's completion service, over the workspace of the script whose
/// document the text model shows (a registered model, else the main document of the script added last).
/// </summary>
public sealed class ScriptCompletionProvider : IScriptCompletionProvider
{
    private readonly RoslynDocumentBindings documents = new();
    private readonly BehaviorSubject<AnnotatedBoolean> whenBusy = new(new AnnotatedBoolean(false));
    private ImmutableList<IAuraScript> scripts = ImmutableList<IAuraScript>.Empty;

    public IObservable<AnnotatedBoolean> WhenBusy => whenBusy.DistinctUntilChanged();

    public async Task<IReadOnlyList<CompletionItem>> ProvideCompletionItems(string modelUri, MonacoPosition position, CancellationToken cancellationToken = default)
    {
        var document = documents.Find(modelUri);
        if (document == null && scripts.LastOrDefault() is { } script)
        {
            document = script.Workspace.CurrentSolution.GetDocument(script.ScriptDocumentId);
        }

        var service = document == null ? null : CompletionService.GetService(document);
        if (service == null)
        {
            return Array.Empty<CompletionItem>();
        }

        whenBusy.OnNext(new AnnotatedBoolean(true, $"Completing {document.Name}"));
        try
        {
            var text = await document.GetTextAsync(cancellationToken);
            var completions = await service.GetCompletionsAsync(document, RoslynDocumentBindings.ToOffset(text, position), cancellationToken: cancellationToken);
            return completions.ItemsList
                .Select(x => new CompletionItem(x.DisplayTextPrefix + x.DisplayText + x.DisplayTextSuffix, x.Tags.FirstOrDefault(), x.DisplayText, x.SortText))
                .ToList();
        }
        finally
        {
            whenBusy.OnNext(new AnnotatedBoolean(false));
        }
    }

    public IDisposable AddWorkspace(IAuraScript script)
    {
        ImmutableInterlocked.Update(ref scripts, x => x.Add(script));
        return Disposable.Create(() => ImmutableInterlocked.Update(ref scripts, x => x.Remove(script)));
    }

    public IDisposable RegisterDocument(Uri modelUri, IAuraScript script, DocumentId documentId)
    {
        return documents.Register(modelUri.ToString(), script.Workspace, documentId);
    }

    public IDisposable RegisterDocument(TextModelId textModelId, IAuraScript script, DocumentId documentId)
    {
        return documents.Register(textModelId.Value, script.Workspace, documentId);
    }

    /// <summary>
    /// The editor is handed this provider as its ICompletionProvider; there is nothing more to register.
    /// </summary>
    public Task Register()
    {
        return Task.CompletedTask;
    }

    public ValueTask DisposeAsync()
    {
        scripts = ImmutableList<IAuraScript>.Empty;
        whenBusy.Dispose();
        return ValueTask.CompletedTask;
    }
}
