/*
 * Renames the callee of invocations made through a bare identifier that matches the compared name;
 * all other invocations are visited normally.
 */
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;

namespace LorraLia.CsScriptAuras.Services
{
    internal class InvocationRewriter : CSharpSyntaxRewriter
    {
        public override SyntaxNode VisitInvocationExpression(InvocationExpressionSyntax node)
        {
            if (node.Expression is IdentifierNameSyntax identifierName && identifierName.Identifier.Text == "")
            {
                var replacement = SyntaxFactory.IdentifierName("");
                // ReplaceNode builds a new invocation, and its arguments are not visited further.
                return node.ReplaceNode(identifierName, replacement);
            }

            return base.VisitInvocationExpression(node);
        }

        public InvocationRewriter() : base(false)
        {
            
        }
    }
}
