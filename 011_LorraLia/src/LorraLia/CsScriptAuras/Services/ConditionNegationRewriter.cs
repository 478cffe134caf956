/*
 * Adds a background-thread guard to the condition of the while and for statements it visits, so
 * each such loop keeps running only while it is on a foreground thread; the guarded node is
 * returned without visiting its children.
 */
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;

namespace LorraLia.CsScriptAuras.Services
{
    internal class ConditionNegationRewriter : CSharpSyntaxRewriter
    {
        public override SyntaxNode? VisitWhileStatement(WhileStatementSyntax node)
        {
            node = node.WithCondition(ImplantDeadlockVoluntary(node.Condition));
            return node;
        }

        public override SyntaxNode? VisitForStatement(ForStatementSyntax node)
        {
            node = node.WithCondition(ImplantDeadlockVoluntary(node.Condition));
            return node;
        }
        
        /// <summary>
        /// For while (i &lt; n) this yields !Thread.CurrentThread.IsBackground &amp;&amp; (i &lt;
        /// n); Thread is written unqualified, so it binds only where System.Threading is in scope.
        /// </summary>
        private static ExpressionSyntax ImplantDeadlockVoluntary(ExpressionSyntax conditionStatement)
        {
            var nakedParent = SyntaxFactory.MemberAccessExpression(SyntaxKind.SimpleMemberAccessExpression, SyntaxFactory.IdentifierName("Thread"), SyntaxFactory.IdentifierName("CurrentThread"));
            var nakedProp = SyntaxFactory.IdentifierName("IsBackground");
            var unaryExpression = SyntaxFactory.PrefixUnaryExpression(SyntaxKind.LogicalNotExpression, SyntaxFactory.MemberAccessExpression(SyntaxKind.SimpleMemberAccessExpression, nakedParent, nakedProp));
            // A for (;;) has a null condition, which becomes (true).
            var condition = conditionStatement ?? SyntaxFactory.LiteralExpression(SyntaxKind.TrueLiteralExpression);
            var binaryExpression = SyntaxFactory.BinaryExpression(SyntaxKind.LogicalAndExpression, unaryExpression, SyntaxFactory.ParenthesizedExpression(condition));
            return binaryExpression;
        }
    }
}
