using System.Collections.Immutable;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;

namespace LorraLia.Scripting.Services.SignatureHelp;

/// <summary>
/// Signature help for C# calls: the methods (or constructors) that the argument list around the position can call,
/// read from the document's semantic model.
/// </summary>
public sealed class SignatureHelpProvider : ISignatureHelpProvider
{
    public bool IsTriggerCharacter(char ch) => ch is '(' or ',';

    public bool IsRetriggerCharacter(char ch) => ch == ')';

    public async Task<SignatureHelpItems> GetItemsAsync(Document document, int position, SignatureHelpTriggerInfo triggerInfo, CancellationToken cancellationToken = default)
    {
        var root = await document.GetSyntaxRootAsync(cancellationToken).ConfigureAwait(false);
        var semanticModel = await document.GetSemanticModelAsync(cancellationToken).ConfigureAwait(false);
        if (root == null || semanticModel == null)
        {
            return null;
        }

        var token = root.FindToken(position > 0 ? position - 1 : 0);
        var argumentList = token.Parent?.AncestorsAndSelf().OfType<ArgumentListSyntax>()
            .FirstOrDefault(x => position > x.OpenParenToken.SpanStart && (x.CloseParenToken.IsMissing || position <= x.CloseParenToken.SpanStart));
        if (argumentList == null)
        {
            return null;
        }

        ImmutableArray<IMethodSymbol> methods;
        ISymbol bound;
        switch (argumentList.Parent)
        {
            case InvocationExpressionSyntax invocation:
                methods = semanticModel.GetMemberGroup(invocation.Expression, cancellationToken).OfType<IMethodSymbol>().ToImmutableArray();
                bound = semanticModel.GetSymbolInfo(invocation, cancellationToken).Symbol;
                break;
            case BaseObjectCreationExpressionSyntax creation:
                var type = creation is ObjectCreationExpressionSyntax named
                    ? semanticModel.GetTypeInfo(named.Type, cancellationToken).Type as INamedTypeSymbol
                    : semanticModel.GetTypeInfo(creation, cancellationToken).Type as INamedTypeSymbol;
                methods = type?.InstanceConstructors.Where(x => x.DeclaredAccessibility == Microsoft.CodeAnalysis.Accessibility.Public).ToImmutableArray() ?? ImmutableArray<IMethodSymbol>.Empty;
                bound = semanticModel.GetSymbolInfo(creation, cancellationToken).Symbol;
                break;
            default:
                return null;
        }

        if (methods.IsDefaultOrEmpty)
        {
            return null;
        }

        var argumentIndex = argumentList.Arguments.GetSeparators().Count(x => x.SpanStart < position);
        var selected = methods.IndexOf(bound as IMethodSymbol, SymbolEqualityComparer.Default);
        if (selected < 0)
        {
            selected = methods.IndexOf(methods.FirstOrDefault(x => x.Parameters.Length > argumentIndex) ?? methods[0]);
        }

        return new SignatureHelpItems(methods, argumentList.Span, argumentIndex, selected);
    }
}
