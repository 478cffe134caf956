// Stand-in for BlazorMonacoEditor's language-provider contracts (library not in the tree). LorraLia's
// providers implement them and the editor is handed them by these types; LorraLia calls no member on
// them, so they carry none.
namespace BlazorMonacoEditor.Services;

public interface ICompletionProvider
{
}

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
}

public interface ISignatureHelpProvider
{
}

public interface ICodeActionProvider
{
}

/// <summary>
/// The script-side interop of the editor, injected into the components that drive it.
/// </summary>
public interface IMonacoInterop
{
}
