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
        /// Returns null in place of the node it was given, so the namespace is dropped from the
        /// rewritten tree.
        /// </summary>
        public override SyntaxNode VisitNamespaceDeclaration(NamespaceDeclarationSyntax node)
        {
            node.Parent.RemoveNode(node, SyntaxRemoveOptions.KeepNoTrivia);
            return null;
        }
    }
}
