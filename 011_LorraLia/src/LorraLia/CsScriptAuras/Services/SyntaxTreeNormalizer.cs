/*
 * A Roslyn C# syntax rewriter that skips structured trivia and overrides no visit methods.
 */
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;

namespace LorraLia.CsScriptAuras.Services;

internal sealed class SyntaxTreeNormalizer : CSharpSyntaxRewriter
{
    public SyntaxTreeNormalizer() : base(false)
    {
    }
}
