using System.Collections.Immutable;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.Text;

namespace LorraLia.Scripting.Services.SignatureHelp;

/// <summary>
/// The signatures a signature help provider offers for one position of a document.
/// </summary>
public sealed class SignatureHelpItems
{
    public SignatureHelpItems(ImmutableArray<IMethodSymbol> signatures, TextSpan applicableSpan, int argumentIndex, int selectedItemIndex)
    {
        Signatures = signatures;
        ApplicableSpan = applicableSpan;
        ArgumentIndex = argumentIndex;
        SelectedItemIndex = selectedItemIndex;
    }

    /// <summary>
    /// The methods or constructors the argument list can call.
    /// </summary>
    public ImmutableArray<IMethodSymbol> Signatures { get; }

    /// <summary>
    /// The argument list the help is for.
    /// </summary>
    public TextSpan ApplicableSpan { get; }

    /// <summary>
    /// Index of the argument the position is in.
    /// </summary>
    public int ArgumentIndex { get; }

    /// <summary>
    /// Index into Signatures of the one the arguments bind to (else the first that takes that many arguments).
    /// </summary>
    public int SelectedItemIndex { get; }
}
