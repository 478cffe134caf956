/*
 * Drops each visited namespace declaration, contents included, since a rewriter returning null for
 * a node removes it from the list holding it.
 */
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;

namespace LorraLia.Loader.Security
{
    internal class NamespaceRemover : CSharpSyntaxRewriter
    {
        public override Microsoft.CodeAnalysis.SyntaxNode VisitNamespaceDeclaration(NamespaceDeclarationSyntax node)
        {
            node.Parent.RemoveNode(node, Microsoft.CodeAnalysis.SyntaxRemoveOptions.KeepNoTrivia);
            return null;
        }
    }
}
