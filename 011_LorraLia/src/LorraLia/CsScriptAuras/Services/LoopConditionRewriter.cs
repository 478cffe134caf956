/*
 * Rewrites while and for loops so each loop test first requires
 * CancellationToken.IsCancellationRequested to be false, letting a cancelled token end the loop at
 * its next check. Both visitors hand the existing condition to one helper that builds the combined
 * expression.
 */
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;

namespace LorraLia.CsScriptAuras.Services
{
    internal sealed class LoopConditionRewriter : CSharpSyntaxRewriter
    {

        public override Microsoft.CodeAnalysis.SyntaxNode VisitWhileStatement(WhileStatementSyntax node)
        {
            // Modify the condition of the while loop to check for cancellation
            var modifiedCondition = CancellationCheckRewriter(node.Condition);
            return node.WithCondition(modifiedCondition);
        }

        public override Microsoft.CodeAnalysis.SyntaxNode VisitForStatement(ForStatementSyntax node)
        {
            // Modify the condition of the for loop to check for cancellation
            var modifiedCondition = CancellationCheckRewriter(node.Condition);
            return node.WithCondition(modifiedCondition);
        }

        private static ExpressionSyntax CancellationCheckRewriter(ExpressionSyntax condition)
        {
            // The check names an identifier CancellationToken, so the rewritten code compiles only
            // where a member with that name is in scope.
            var cancellationCheck = SyntaxFactory.PrefixUnaryExpression(
                SyntaxKind.LogicalNotExpression,    
                SyntaxFactory.MemberAccessExpression(
                    SyntaxKind.SimpleMemberAccessExpression,
                    SyntaxFactory.IdentifierName("CancellationToken"),
                    SyntaxFactory.IdentifierName("IsCancellationRequested")
                )
            );
            // A for loop with no condition, such as for(;;), has a null Condition and gets the
            // cancellation check alone.
            if (condition == null)
            {
                return cancellationCheck;
            }

            // Create a new condition that includes the cancellation check
            var newCondition = SyntaxFactory.BinaryExpression(
                    SyntaxKind.LogicalAndExpression,
                    cancellationCheck,
                    SyntaxFactory.ParenthesizedExpression(condition)
                );
            // For while (i < n) this yields !CancellationToken.IsCancellationRequested && (i < n);
            // the check comes first so && short-circuits the original test, and the parentheses
            // keep a condition like a || b grouped.
            return newCondition;
        }
        public LoopConditionRewriter() : base(false)
        {
        }
    }
}
