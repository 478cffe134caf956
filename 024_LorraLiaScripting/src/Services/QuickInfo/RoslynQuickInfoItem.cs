using System.Collections.Immutable;
using Microsoft.CodeAnalysis.QuickInfo;
using Microsoft.CodeAnalysis.Text;

namespace LorraLia.Scripting.Services.QuickInfo;

/// <summary>
/// The hover tip a quick info provider gives for one position of a document.
/// </summary>
public sealed class RoslynQuickInfoItem
{
    public RoslynQuickInfoItem(TextSpan span, ImmutableArray<QuickInfoSection> sections)
    {
        Span = span;
        Sections = sections;
    }

    /// <summary>
    /// The text the tip is about.
    /// </summary>
    public TextSpan Span { get; }

    /// <summary>
    /// Description, documentation comments and the other parts of the tip, in order.
    /// </summary>
    public ImmutableArray<QuickInfoSection> Sections { get; }
}
