/*
 * A Roslyn syntax rewriter with no overrides, returning visited trees unchanged without entering
 * structured trivia.
 */
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;

namespace LorraLia.CsScriptAuras.Services
{
    internal sealed class IdentityRewriter : CSharpSyntaxRewriter
    {
        public IdentityRewriter() : base(false)
        {
        }
    }
}
