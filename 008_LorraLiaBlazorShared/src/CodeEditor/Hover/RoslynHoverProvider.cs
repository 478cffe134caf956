using System.Linq;
using BlazorMonacoEditor;
using BlazorMonacoEditor.Interop;
using LorraLia.Blazor.Shared.CodeEditor.Services;
using LorraLia.Scripting.Services.QuickInfo;
using Microsoft.CodeAnalysis;

namespace LorraLia.Blazor.Shared.CodeEditor.Hover;

/// <summary>
/// Hover of the script editor: Roslyn's quick info for the symbol under the mouse, one markdown part per section.
/// </summary>
public sealed class RoslynHoverProvider : IRoslynHoverProvider
{
    private readonly IRoslynQuickInfoProvider quickInfoProvider;
    private readonly RoslynDocumentBindings documents = new();

    public RoslynHoverProvider(IRoslynQuickInfoProvider quickInfoProvider)
    {
        this.quickInfoProvider = quickInfoProvider;
    }

    public async Task<BlazorMonacoEditor.Interop.Hover> ProvideHover(string modelUri, MonacoPosition position, CancellationToken cancellationToken = default)
    {
        var document = documents.Find(modelUri);
        if (document == null)
        {
            return BlazorMonacoEditor.Interop.Hover.Empty;
        }

        var text = await document.GetTextAsync(cancellationToken);
        var item = await quickInfoProvider.GetItemAsync(document, RoslynDocumentBindings.ToOffset(text, position), cancellationToken);
        if (item == null || item.Sections.IsDefaultOrEmpty)
        {
            return BlazorMonacoEditor.Interop.Hover.Empty;
        }

        return new BlazorMonacoEditor.Interop.Hover
        {
            Contents = item.Sections.Select(x => new MarkdownString { Value = x.Text }).ToList()
        };
    }

    public Task SetDocument(Workspace workspace, DocumentId documentId)
    {
        documents.SetCurrent(workspace, documentId);
        return Task.CompletedTask;
    }

    public IDisposable RegisterDocument(Uri modelUri, Workspace workspace, DocumentId documentId)
    {
        return documents.Register(modelUri.ToString(), workspace, documentId);
    }

    public IDisposable RegisterDocument(Workspace workspace, DocumentId documentId, TextModelId textModelId)
    {
        return documents.Register(textModelId.Value, workspace, documentId);
    }

    public Task Clear()
    {
        documents.Clear();
        return Task.CompletedTask;
    }

    /// <summary>
    /// The editor is handed this provider as its IHoverProvider; there is nothing more to register.
    /// </summary>
    public Task Register()
    {
        return Task.CompletedTask;
    }

    public ValueTask DisposeAsync()
    {
        documents.Clear();
        return ValueTask.CompletedTask;
    }
}
