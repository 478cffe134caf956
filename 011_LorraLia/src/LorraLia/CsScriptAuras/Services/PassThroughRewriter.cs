/*
 * Has no overrides, so a visit rebuilds the tree unchanged and skips structured trivia.
 */
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;

namespace LorraLia.CsScriptAuras.Services
{
    internal class PassThroughRewriter : CSharpSyntaxRewriter
    {
        public PassThroughRewriter() : base(false)
        {
        }
    }
}
