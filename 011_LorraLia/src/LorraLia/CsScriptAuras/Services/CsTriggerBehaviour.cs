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

internal sealed class InvocationRewriter : CSharpSyntaxRewriter
{
    public override SyntaxNode VisitInvocationExpression(InvocationExpressionSyntax node)
    {
        // Matches only a bare identifier call, not a member access such as `x.Name()`. A matched
        // call's arguments are not visited further.
        if (node.Expression is IdentifierNameSyntax foundMethodCall && foundMethodCall.Identifier.Text == StringResourceTable.GetString(11813))
        {
            var newNode = SyntaxFactory.IdentifierName(StringResourceTable.GetString(11809));
            return node.ReplaceNode(foundMethodCall, newNode);
        }

        return base.VisitInvocationExpression(node);
    }
}

internal sealed class ConditionNegationRewriter : CSharpSyntaxRewriter
{
    public override SyntaxNode VisitWhileStatement(WhileStatementSyntax node)
    {
        // Returns without visiting the body, so loops nested inside this one keep their original
        // condition.
        return node.WithCondition(WrapCondition(node.Condition));
    }

    public override SyntaxNode VisitForStatement(ForStatementSyntax node)
    {
        // A for loop with no condition gets true, so `for(;;)` also becomes stoppable.
        return node.WithCondition(WrapCondition(node.Condition ?? SyntaxFactory.LiteralExpression(SyntaxKind.TrueLiteralExpression)));
    }

    private static ExpressionSyntax WrapCondition(ExpressionSyntax condition)
    {
        // Builds `!A.B && (condition)`. The parentheses keep precedence: without them, `a || b`
        // would become `(!A.B && a) || b`, and the loop could not be stopped while b holds.
        return SyntaxFactory.BinaryExpression(SyntaxKind.LogicalAndExpression,
            SyntaxFactory.PrefixUnaryExpression(
                SyntaxKind.LogicalNotExpression,
                SyntaxFactory.MemberAccessExpression(
                    SyntaxKind.SimpleMemberAccessExpression,
                    SyntaxFactory.IdentifierName(StringResourceTable.GetString(11796)),
                    SyntaxFactory.IdentifierName(StringResourceTable.GetString(11778))
                )
            ),
            SyntaxFactory.ParenthesizedExpression(condition));
    }
}

internal sealed class IdentityRewriter : CSharpSyntaxRewriter
{
    public IdentityRewriter() : base(false)
    {
    }
}
