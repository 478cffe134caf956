using System.Collections.Concurrent;
using System.Reactive.Disposables;
using BlazorMonacoEditor.Interop;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.Text;

namespace LorraLia.Blazor.Shared.CodeEditor.Services;

/// <summary>
/// Which Roslyn document a text model of the editor shows: registrations by model URI or text model id, each undone
/// by disposing it, and one current document for a model that has none.
/// </summary>
internal sealed class RoslynDocumentBindings
{
    private readonly ConcurrentDictionary<string, (Workspace Workspace, DocumentId DocumentId)> byModel = new();
    private (Workspace Workspace, DocumentId DocumentId)? current;

    public void SetCurrent(Workspace workspace, DocumentId documentId)
    {
        current = (workspace, documentId);
    }

    public void Clear()
    {
        current = null;
    }

    public IDisposable Register(string modelUri, Workspace workspace, DocumentId documentId)
    {
        var binding = (workspace, documentId);
        byModel[modelUri] = binding;
        return Disposable.Create(() => byModel.TryRemove(new KeyValuePair<string, (Workspace, DocumentId)>(modelUri, binding)));
    }

    /// <summary>
    /// The document of the model as it stands in its workspace now, or null.
    /// </summary>
    public Document Find(string modelUri)
    {
        var binding = modelUri != null && byModel.TryGetValue(modelUri, out var registered) ? registered : current;
        return binding is { } x ? x.Workspace.CurrentSolution.GetDocument(x.DocumentId) : null;
    }

    /// <summary>
    /// Monaco counts lines and columns from 1.
    /// </summary>
    public static int ToOffset(SourceText text, MonacoPosition position)
    {
        var line = text.Lines[Math.Clamp(position.LineNumber - 1, 0, text.Lines.Count - 1)];
        return Math.Min(line.Start + Math.Max(position.Column - 1, 0), line.End);
    }
}
