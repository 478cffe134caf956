/*
 * Rewrites a C# syntax tree so that calls through the bare identifier LogDebug call LogInfo
 * instead; all other invocations are visited normally.
 */
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;

namespace LorraLia.CsScriptAuras.Services
{
    internal sealed class InvocationRewriter : CSharpSyntaxRewriter
    {
        public override SyntaxNode VisitInvocationExpression(InvocationExpressionSyntax node)
        {
            // Only a plain identifier matches; x.LogDebug(...) is a member access and is left as
            // it is.
            if (node.Expression is IdentifierNameSyntax identifierNameSyntax 
                && identifierNameSyntax.Identifier.Text == "LogDebug")
            {
                var replacedIdentifier = SyntaxFactory.IdentifierName("LogInfo");
                // Returning here skips the base visit, so the arguments of a matched call are not
                // rewritten.
                return node.ReplaceNode(identifierNameSyntax, replacedIdentifier);
            }

            return base.VisitInvocationExpression(node);
        }
        public InvocationRewriter() : base(false)
        {
        }
    }
}
