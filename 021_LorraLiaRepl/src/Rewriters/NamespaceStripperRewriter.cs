/*
 * Declares a C# syntax rewriter configured not to descend into structured trivia.
 */
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;

namespace LorraLia.Repl.Rewriters;

internal sealed class NamespaceStripperRewriter : CSharpSyntaxRewriter
{
    public NamespaceStripperRewriter() : base(visitIntoStructuredTrivia: false)
    {
    }
}
