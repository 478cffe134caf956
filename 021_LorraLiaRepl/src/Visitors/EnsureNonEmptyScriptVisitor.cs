/*
 * Before compilation, this visitor checks the script project's only document. If that document
 * holds no statement other than empty statements (a lone ";"), its text is replaced with a fixed
 * snippet ending in a bare return, so that the compilation still has code to emit. A script with
 * real code, or a document without a syntax root, leaves the solution unchanged.
 */
using LorraLia.Repl.Scaffolding;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp.Syntax;
using Microsoft.CodeAnalysis.Text;
using TordaLor.Scaffolding;

namespace LorraLia.Repl.Visitors;

internal sealed class EnsureNonEmptyScriptVisitor : AuraScriptVisitorBase
{
    private static readonly SourceText DefaultScriptCode =
        SourceText.From("""
                        // The script is empty, so to make it Emit-able this code is injected during the compilation"
                        return;
                        """);

    public EnsureNonEmptyScriptVisitor(DocumentId scriptDocumentId)
    {
        ScriptDocumentId = scriptDocumentId;
    }

    public DocumentId ScriptDocumentId { get; }

    public override async Task<Solution> BeforeCompilationAsync(Solution solution)
    {
        var scriptProject = solution.GetProjectOrThrow(ScriptDocumentId.ProjectId);
        var scriptDocument = scriptProject.Documents.Single();
        var syntaxRoot = await scriptDocument.GetSyntaxRootAsync().ConfigureAwait(false);
        if (syntaxRoot == null)
        {
            return solution;
        }

        // DescendantNodes also reaches nested statements, so a statement inside a block or method
        // body counts as well.
        var statements = syntaxRoot.DescendantNodes().OfType<StatementSyntax>().ToArray();
        if (statements.Any(s => !IsIgnorable(s)))
        {
            return solution;
        }
        
        return solution.WithDocumentText(ScriptDocumentId, DefaultScriptCode);
    }

    /// <summary>
    /// Only EmptyStatementSyntax is treated as content-free here; every other statement kind keeps
    /// the script as written.
    /// </summary>
    private static bool IsIgnorable(StatementSyntax statement)
    {
        if (statement is EmptyStatementSyntax)
        {
            return true;
        }

        return false;
    }
}
