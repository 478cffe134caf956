/*
 * With no overrides, it returns visited nodes unchanged and skips structured trivia.
 */
using Microsoft.CodeAnalysis.CSharp;

namespace LorraLia.CsScriptAuras.Services
{
    internal class SyntaxTreeRewriter : CSharpSyntaxRewriter
    {
        public SyntaxTreeRewriter() : base(false)
        {
        }
    }
}
