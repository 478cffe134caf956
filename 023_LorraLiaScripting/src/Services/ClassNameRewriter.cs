/*
 * Roslyn syntax rewriter with hooks for class declarations, generic names, constructors and
 * identifier names. Each override defers to the base CSharpSyntaxRewriter, so the result matches
 * what the base class alone produces.
 */
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;

namespace LorraLia.Scripting.Services;

public sealed class ClassNameRewriter : CSharpSyntaxRewriter
{
    public override SyntaxNode VisitClassDeclaration(ClassDeclarationSyntax node)
    {
        return base.VisitClassDeclaration(node);
    }

    public override SyntaxNode VisitGenericName(GenericNameSyntax node)
    {
        return base.VisitGenericName(node);
    }

    public override SyntaxNode VisitConstructorDeclaration(ConstructorDeclarationSyntax node)
    {
        return base.VisitConstructorDeclaration(node);
    }

    public override SyntaxNode VisitIdentifierName(IdentifierNameSyntax node)
    {
        return base.VisitIdentifierName(node);
    }
}
