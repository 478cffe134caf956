/*
 * Adapts a workspace project to the Roslyn scripting compiler contract. Submissions are taken from
 * the held solution's project compilation. Parsing, completeness checks, diagnostic formatting and
 * identifier comparison use the standard C# implementations.
 */
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.Scripting;
using Microsoft.CodeAnalysis.Shared.Extensions;
using Microsoft.CodeAnalysis.Text;

namespace LorraLia.Repl.Internal;

internal sealed class CSharpScriptProjectCompiler : ScriptCompiler
{
    public CSharpScriptProjectCompiler(Solution solution, ProjectId projectId)
    {
        Solution = solution;
        ProjectId = projectId;
    }
    
    public Solution Solution { get; }
    
    public ProjectId ProjectId { get; }
    
    /// <summary>
    /// The cast to CSharpCompilation throws InvalidCastException if the project compiles to another
    /// language.
    /// </summary>
    private async Task<CSharpCompilation> GetCompilationAsync(CancellationToken cancellationToken)
    {
        var project = Solution.GetRequiredProject(ProjectId);
        var compilation = await project.GetRequiredCompilationAsync(cancellationToken).ConfigureAwait(false);
        return (CSharpCompilation) compilation;
    }

    /// <summary>
    /// Returns the stored project's compilation, blocking the calling thread until it is ready.
    /// </summary>
    public override Compilation CreateSubmission(Script script)
    {
        return GetCompilationAsync(CancellationToken.None).Result;
    }

    public override SyntaxTree ParseSubmission(SourceText text, ParseOptions? parseOptions, CancellationToken cancellationToken)
    {
        // An empty path gives the parsed tree no file path.
        var submissionTree = SyntaxFactory.ParseSyntaxTree(text, parseOptions, path: "", cancellationToken);
        return submissionTree;
    }

    public override bool IsCompleteSubmission(SyntaxTree tree)
    {
        // Roslyn reports false while the text stops mid-construct: for example, "if (a) {" is
        // incomplete, while "var x = 1;" is complete.
        var isComplete = SyntaxFactory.IsCompleteSubmission(tree);
        return isComplete;
    }

    public override DiagnosticFormatter DiagnosticFormatter => CSharpDiagnosticFormatter.Instance;
    /// <summary>
    /// Ordinal comparison matches C#'s case-sensitive identifiers.
    /// </summary>
    public override StringComparer IdentifierComparer => StringComparer.Ordinal;
}
