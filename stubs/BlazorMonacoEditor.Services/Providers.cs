// Stand-in for BlazorMonacoEditor's language-provider contracts (library not in the tree). LorraLia's
// providers implement them and the editor is handed them by these types. The editor asks completion,
// hover and signature help of the text model (by its URI or text model id) at a position (1-based line
// and column), and its code actions for a range; the other contracts carry no member, as LorraLia's
// providers answer none.
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using BlazorMonacoEditor.Interop;

namespace BlazorMonacoEditor.Services;

public interface ICompletionProvider
{
    Task<IReadOnlyList<CompletionItem>> ProvideCompletionItems(string modelUri, MonacoPosition position, CancellationToken cancellationToken = default);
}

/// <summary>
/// One entry of the editor's completion list: shown as Label, inserted as InsertText.
/// </summary>
public sealed record CompletionItem(string Label, string Kind, string InsertText, string SortText);

public interface ISemanticTokensProvider
{
}

public interface IInlayHintsProvider
{
}

public interface IDefinitionProvider
{
}

public interface IHoverProvider
{
    Task<Hover> ProvideHover(string modelUri, MonacoPosition position, CancellationToken cancellationToken = default);
}

public interface ISignatureHelpProvider
{
    Task<SignatureHelp> ProvideSignatureHelp(string modelUri, MonacoPosition position, CancellationToken cancellationToken = default);
}

/// <summary>
/// The signatures shown for a call, with the one and the parameter the caret is at.
/// </summary>
public sealed record SignatureHelp(IReadOnlyList<SignatureInformation> Signatures, int ActiveSignature, int ActiveParameter);

public interface ICodeActionProvider
{
    Task<IReadOnlyList<CodeAction>> ProvideCodeActions(string modelUri, MonacoRange range, CancellationToken cancellationToken = default);
}

/// <summary>
/// A quick fix or refactoring offered for a range (Kind "quickfix" or "refactor"): applying it makes the edits to the model.
/// </summary>
public sealed record CodeAction(string Title, string Kind, IReadOnlyList<SingleEditOperation> Edits);

/// <summary>
/// The script-side interop of the editor, injected into the components that drive it.
/// </summary>
public interface IMonacoInterop
{
}

/// <summary>
/// The interop of the stand-in editor, which runs no script: it has nothing to call.
/// </summary>
public sealed class MonacoInterop : IMonacoInterop
{
}
