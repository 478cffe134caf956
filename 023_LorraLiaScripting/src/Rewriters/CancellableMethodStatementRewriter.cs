/*
 * Rewrites script syntax so that cancellation can reach user code. When EnsureTokenIsAvailable is
 * set, each method declared directly in a class that has no CancellationToken parameter gets an
 * optional one. Its default is a global call to the guard method named by ArbitraryNamesHelper.
 * VisitClassDeclaration adds these parameters and then lets the base visitor descend, where
 * VisitInvocationExpression appends the token variable to single-argument Sleep calls.
 */
using System;
using System.Linq;
using System.Threading;
using LorraLia.Scripting.Services;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;

namespace LorraLia.Scripting.Rewriters
{
    public class CancellableMethodStatementRewriter : CSharpSyntaxRewriter
    {
        public bool EnsureTokenIsAvailable { get; }

        public override SyntaxNode VisitClassDeclaration(ClassDeclarationSyntax node)
        {
            if (!EnsureTokenIsAvailable)
            {
                return base.VisitClassDeclaration(node);
            }
            
            var methodDeclarations = node.Members.OfType<MethodDeclarationSyntax>().ToArray();
            // Each ReplaceNode yields a new tree, so the methods are tracked and GetCurrentNode
            // finds each one in the latest version of the class.
            node = node.TrackNodes(methodDeclarations);
            foreach (var methodDeclarationSyntax in methodDeclarations)
            {
                // The check compares the parameter type's text, so only the bare spelling
                // CancellationToken counts as already present.
                if (methodDeclarationSyntax.ParameterList.Parameters.Any(x => x.Type?.ToString() == nameof(CancellationToken)))
                {
                    continue;
                }

                var newMethod = methodDeclarationSyntax
                   .AddParameterListParameters(
                    SyntaxFactory.Parameter(SyntaxFactory.Identifier("cancellationToken"))
                       .WithType(SyntaxFactory.ParseTypeName(nameof(CancellationToken)))
                       .WithDefault(
                            SyntaxFactory.EqualsValueClause(
                                SyntaxFactory.ParseExpression($"global::{ArbitraryNamesHelper.GetGuardMethodName(nameof(CancellationToken))}()"))));
                
                node = node.ReplaceNode(node.GetCurrentNode(methodDeclarationSyntax), newMethod);
            }

            return base.VisitClassDeclaration(node);
        }

        public override SyntaxNode VisitInvocationExpression(InvocationExpressionSyntax node)
        {
            // An invocation used as the target of a member access, as in a(...).b, is left as it
            // is.
            if (node.Parent is MemberAccessExpressionSyntax)
            {
                return base.VisitInvocationExpression(node);
            }

            var argExpression = node.ArgumentList.Arguments.Any()
                ? node.ArgumentList.Arguments.First().Expression.ToString()
                : null;
            // If the first argument is already the token variable, the call is skipped, so a
            // second rewrite does not add it twice.
            if (string.Equals(argExpression, ArbitraryNamesHelper.CancellationTokenName))
            {
                return base.VisitInvocationExpression(node);
            }

            // Only calls through a plain identifier match. obj.Sleep(500) has a member access
            // expression and yields null, while Sleep(500) becomes Sleep(500, token) using the
            // token variable name. The rewritten node is returned directly, so its arguments are
            // not visited again.
            var symbol = (node.Expression as IdentifierNameSyntax)?.Identifier.ToString();
            return symbol switch
            {
                "Sleep" when node.ArgumentList.Arguments.Count == 1 => node.AddArgumentListArguments(SyntaxFactory.Argument(SyntaxFactory.IdentifierName(ArbitraryNamesHelper.CancellationTokenName))),
                _ => base.VisitInvocationExpression(node)
            };
        }
    }
}
