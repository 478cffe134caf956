/*
 * Asynchronously produces a quick-info item for a character position in a Roslyn document; the
 * token can cancel the call.
 */
using System.Threading;
using System.Threading.Tasks;
using Microsoft.CodeAnalysis;
using RoslynPad.Editor;

namespace LorraLia.Scripting.Services.QuickInfo;

public interface IRoslynQuickInfoProvider
{
    public Task<RoslynQuickInfoItem> GetItemAsync(
        Document document,
        int position,
        CancellationToken cancellationToken);
}
