/*
 * Fetches Roslyn documentation comments for a symbol, either raw or rendered as Markdown.
 */
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.Shared.Utilities;

namespace LorraLia.Repl.Services;

public interface IRoslynFormattedDocumentationProvider
{
    DocumentationComment GetDocumentation(ISymbol symbol);

    public string GetDocumentationAsMarkdown(ISymbol symbol);
}
