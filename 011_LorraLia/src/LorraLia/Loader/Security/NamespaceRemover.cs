using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;


namespace LorraLia.Loader.Security
{
    /// <summary>
    /// Syntax rewriter hook that is called for each namespace declaration found while rewriting
    /// script source.
    /// </summary>
    internal sealed class NamespaceRemover : CSharpSyntaxRewriter
    {
        /// <summary>
        /// Returns the node it was given, so the rewritten tree holds whatever this method returns
        /// for each namespace.
        /// </summary>
        public override SyntaxNode VisitNamespaceDeclaration(NamespaceDeclarationSyntax node)
        {
            node.Parent.RemoveNode(node, SyntaxRemoveOptions.KeepNoTrivia);
            return node;
        }
    }
}
