using BlazorMonacoEditor;
using BlazorMonacoEditor.Interop;
using LorraLia.Repl.Roslyn;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CodeActions;
using Microsoft.CodeAnalysis.CodeFixes;
using Microsoft.CodeAnalysis.CodeRefactorings;
using Microsoft.CodeAnalysis.Text;
using TordaLor.Logging;
using TordaLor.Scaffolding;
using MonacoCodeAction = BlazorMonacoEditor.Services.CodeAction;

namespace LorraLia.Blazor.Shared.CodeEditor.Services;

/// <summary>
/// Code actions of the script editor: Roslyn's code fixes for the diagnostics of the document that touch the range,
/// then its refactorings of the range, each with the edits it makes to the document. Markers are not set: the Monaco
/// stand-in shows none (IMonacoInterop has no members), the editor lists the diagnostics itself.
/// </summary>
public sealed class RoslynCodeActionProvider : IRoslynCodeActionProvider
{
    private static readonly IFluentLog Log = typeof(RoslynCodeActionProvider).PrepareLogger();

    private readonly ICodeFixProviderRepository providers;
    private readonly RoslynDocumentBindings documents = new();

    public RoslynCodeActionProvider(ICodeFixProviderRepository providers)
    {
        this.providers = providers;
    }

    public async Task<IReadOnlyList<MonacoCodeAction>> ProvideCodeActions(string modelUri, MonacoRange range, CancellationToken cancellationToken = default)
    {
        var document = documents.Find(modelUri);
        var model = document == null ? null : await document.GetSemanticModelAsync(cancellationToken);
        if (model == null)
        {
            return Array.Empty<MonacoCodeAction>();
        }

        var text = await document.GetTextAsync(cancellationToken);
        var span = TextSpan.FromBounds(
            RoslynDocumentBindings.ToOffset(text, new MonacoPosition { LineNumber = range.StartLineNumber, Column = range.StartColumn }),
            RoslynDocumentBindings.ToOffset(text, new MonacoPosition { LineNumber = range.EndLineNumber, Column = range.EndColumn }));
        var actions = new List<(CodeAction Action, string Kind)>();
        foreach (var diagnostic in model.GetDiagnostics(cancellationToken: cancellationToken).Where(x => x.Location.SourceSpan.IntersectsWith(span)))
        {
            foreach (var fixer in providers.CodeFixProvidersByDiagnosticId.GetValueOrDefault(diagnostic.Id, []))
            {
                await Run(fixer, () => fixer.RegisterCodeFixesAsync(new CodeFixContext(document, diagnostic, (action, _) => actions.Add((action, "quickfix")), cancellationToken)));
            }
        }

        foreach (var refactoring in providers.CodeRefactoringProviders)
        {
            await Run(refactoring, () => refactoring.ComputeRefactoringsAsync(new CodeRefactoringContext(document, span, action => actions.Add((action, "refactor")), cancellationToken)));
        }

        var result = new List<MonacoCodeAction>();
        foreach (var (action, kind) in actions.SelectMany(x => x.Action.NestedActions.IsDefaultOrEmpty ? [x] : x.Action.NestedActions.Select(nested => (nested, x.Kind))))
        {
            var operations = await action.GetOperationsAsync(cancellationToken);
            var changed = operations.OfType<ApplyChangesOperation>().FirstOrDefault()?.ChangedSolution.GetDocument(document.Id);
            var changes = changed == null ? [] : await changed.GetTextChangesAsync(document, cancellationToken);
            result.Add(new MonacoCodeAction(action.Title, kind, changes.Select(x => new SingleEditOperation { Range = ToRange(text, x.Span), Text = x.NewText }).ToList()));
        }

        return result;
    }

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

    /// <summary>
    /// The editor is handed this provider as its ICodeActionProvider; there is nothing more to register.
    /// </summary>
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

    /// <summary>
    /// Roslyn's providers are made here without the services of an IDE host; one that fails on that offers nothing,
    /// the others still answer.
    /// </summary>
    private static async Task Run(object provider, Func<Task> compute)
    {
        try
        {
            await compute();
        }
        catch (Exception e) when (e is not OperationCanceledException)
        {
            Log.Debug($"{provider.GetType().Name} offers no code action: {e.Message}");
        }
    }

    /// <summary>
    /// Monaco counts lines and columns from 1.
    /// </summary>
    private static MonacoRange ToRange(SourceText text, TextSpan span)
    {
        var lines = text.Lines.GetLinePositionSpan(span);
        return new MonacoRange
        {
            StartLineNumber = lines.Start.Line + 1,
            StartColumn = lines.Start.Character + 1,
            EndLineNumber = lines.End.Line + 1,
            EndColumn = lines.End.Character + 1,
        };
    }
}
