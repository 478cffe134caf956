/*
 * A syntax rewriter with no overrides, returning visited trees unchanged and leaving structured
 * trivia unvisited.
 */
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;

namespace LorraLia.CsScriptAuras.Services
{
    internal sealed class PassThroughRewriter : CSharpSyntaxRewriter
    {
        public PassThroughRewriter() : base(false)
        {
        }
    }
}
