using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;

namespace LorraLia.Blazor.Shared.Services;

/// <summary>
/// Applies code highlighting to rendered elements, either once or with an observer.
/// </summary>
public interface ICodeHighlightService : IAsyncDisposable
{
    /// <summary>
    /// Loads the highlighter on first use; later calls return at once.
    /// </summary>
    Task InitializeOnDemandAsync();

    Task EnhanceAsync(ElementReference element, CodeHighlightOptions options = null);

    /// <summary>
    /// The returned observer must be disposed to stop observing.
    /// </summary>
    Task<ICodeHighlightObserver> ObserveAsync(ElementReference element, CodeHighlightOptions options = null);

    Task<ICodeHighlightObserver> ObserveByIdAsync(string elementId, CodeHighlightOptions options = null);
}
