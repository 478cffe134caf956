/*
 * Contract for rewriting Roslyn syntax nodes, given a default type.
 */
using System;
using Microsoft.CodeAnalysis;

namespace LorraLia.BehaviorTree.BehaviorTreeCPP.Scaffolding
{
    public interface IBlackboardSyntaxRewriter
    {
        SyntaxNode Visit(SyntaxNode syntaxNode, Type defaultType);
    }
}
