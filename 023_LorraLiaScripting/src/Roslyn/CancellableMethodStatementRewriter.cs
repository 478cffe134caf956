/*
 * Appends a `cancellationToken` argument to each call made on a member of the bare identifier
 * `__environment`, then continues the normal rewrite into the call's children.
 */
using System.Linq;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;

namespace LorraLia.Scripting.Roslyn;

public class CancellableMethodStatementRewriter : CSharpSyntaxRewriter
{
    public override SyntaxNode VisitInvocationExpression(InvocationExpressionSyntax node)
    {
        var method = node.Expression as MemberAccessExpressionSyntax;
        // Only a bare identifier receiver matches, so `x.__environment.Run()` stays unchanged.
        var isPrototypeMethod =
            method?.Expression is IdentifierNameSyntax {Identifier: {Text: "__environment"}};

        if (isPrototypeMethod)
        {
            var additionalArgument = SyntaxFactory.Argument(SyntaxFactory.ParseExpression("cancellationToken"));

            var argumentList = node.ArgumentList.AddArguments(additionalArgument);
            var arguments = argumentList.Arguments.Select(x => x.WithLeadingTrivia(SyntaxFactory.Space));
            var newArgumentList = SyntaxFactory.SeparatedList<ArgumentSyntax>(arguments);
            // The list is rebuilt with fresh parentheses and commas, each argument led by one
            // space, so `__environment.Wait(5)` becomes `__environment.Wait( 5,
            // cancellationToken)`.
            node = node.WithArgumentList(SyntaxFactory.ArgumentList().WithArguments(newArgumentList));
        }

        // Visiting after the change still rewrites matching calls nested inside the arguments.
        return base.VisitInvocationExpression(node);
    }
}
