using System.Threading;
using System.Threading.Tasks;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.QuickInfo;

namespace LorraLia.Scripting.Services.QuickInfo;

/// <summary>
/// Quick info from Roslyn's quick info service of the document's language; null where it has none.
/// </summary>
public sealed class RoslynQuickInfoProvider : IRoslynQuickInfoProvider
{
    public async Task<RoslynQuickInfoItem> GetItemAsync(Document document, int position, CancellationToken cancellationToken)
    {
        var service = QuickInfoService.GetService(document);
        var item = service == null ? null : await service.GetQuickInfoAsync(document, position, cancellationToken).ConfigureAwait(false);
        return item == null ? null : new RoslynQuickInfoItem(item.Span, item.Sections);
    }
}
