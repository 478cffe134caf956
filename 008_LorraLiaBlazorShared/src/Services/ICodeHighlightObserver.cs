/*
 * The handle that ICodeHighlightService observe calls return; it is disposed asynchronously.
 */
using System;
using System.Threading.Tasks;

namespace LorraLia.Blazor.Shared.Services;

public interface ICodeHighlightObserver : IAsyncDisposable
{
    Task RefreshAsync();
}
