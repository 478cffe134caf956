using System.Linq;
using BlazorMonacoEditor;
using BlazorMonacoEditor.Interop;
using BlazorMonacoEditor.Services;
using LorraLia.Blazor.Shared.CodeEditor.Services;
using LorraLia.Scripting.Services.SignatureHelp;
using Microsoft.CodeAnalysis;

namespace LorraLia.Blazor.Shared.CodeEditor.Signatures;

/// <summary>
/// Signature help of the script editor: the signatures of the call the caret is in, with the active parameter.
/// </summary>
public sealed class RoslynSignatureHelpProvider : IRoslynSignatureHelpProvider
{
    private readonly LorraLia.Scripting.Services.SignatureHelp.ISignatureHelpProvider signatureHelpProvider;
    private readonly RoslynDocumentBindings documents = new();

    public RoslynSignatureHelpProvider(LorraLia.Scripting.Services.SignatureHelp.ISignatureHelpProvider signatureHelpProvider)
    {
        this.signatureHelpProvider = signatureHelpProvider;
    }

    public async Task<BlazorMonacoEditor.Services.SignatureHelp> ProvideSignatureHelp(string modelUri, MonacoPosition position, CancellationToken cancellationToken = default)
    {
        var document = documents.Find(modelUri);
        if (document == null)
        {
            return null;
        }

        var text = await document.GetTextAsync(cancellationToken);
        var items = await signatureHelpProvider.GetItemsAsync(document, RoslynDocumentBindings.ToOffset(text, position), new SignatureHelpTriggerInfo(SignatureHelpTriggerReason.InvokeSignatureHelpCommand), cancellationToken);
        if (items == null)
        {
            return null;
        }

        var signatures = items.Signatures.Select(x => new SignatureInformation
        {
            Label = x.ToDisplayString(SymbolDisplayFormat.MinimallyQualifiedFormat),
            Parameters = x.Parameters.Select(p => new ParameterInformation { Label = p.ToDisplayString(SymbolDisplayFormat.MinimallyQualifiedFormat) }).ToList(),
            ActiveParameter = items.ArgumentIndex
        }).ToList();
        return new BlazorMonacoEditor.Services.SignatureHelp(signatures, items.SelectedItemIndex, items.ArgumentIndex);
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
    /// The editor is handed this provider as its ISignatureHelpProvider; there is nothing more to register.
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
