/*
 * Supplies window services: wrapping raw handles, matching windows by title, and building WinEvent
 * hook wrappers. Title matching reads the window's Title and defers to an injected string matcher.
 * The hook factory keeps one wrapper per equal argument value.
 */
using TordaLor.Native;
using TordaLor.Prism;
using TordaLor.Scaffolding;

namespace TordaLor.Native
{
	internal sealed class WindowHandleProvider : IWindowHandleProvider
	{
		public IWindowHandle GetByWindowHandle(nint windowHandle)
		{
			// Each call builds a new wrapper, so repeated calls with one handle give distinct
			// objects.
			return new WindowHandle(windowHandle);
		}
	}

	internal sealed class WindowTitleMatcher : IWindowTrackerMatcher
	{
		private readonly IStringMatcher titleMatcher;

		public WindowTitleMatcher(IStringMatcher titleMatcher)
		{
			this.titleMatcher = titleMatcher;
		}

		public bool IsMatch(IWindowHandle window)
		{
			return titleMatcher.IsMatch(window.Title);
		}
	}
	
	internal sealed class CachedWinEventHookFactory : IFactory<IWinEventHookWrapper, WinEventHookArguments>
	{
		private readonly IFactory<WinEventHookWrapper, WinEventHookArguments> wrapperFactory;
		private readonly System.Collections.Concurrent.ConcurrentDictionary<WinEventHookArguments, IWinEventHookWrapper> instances =
			new System.Collections.Concurrent.ConcurrentDictionary<WinEventHookArguments, IWinEventHookWrapper>();

		public CachedWinEventHookFactory(
			IFactory<WinEventHookWrapper, WinEventHookArguments> wrapperFactory)
		{
			this.wrapperFactory = wrapperFactory;
		}

		public IWinEventHookWrapper Create(WinEventHookArguments args)
		{
			// If first calls for one key race, GetOrAdd may run the inner factory more than once,
			// but every caller gets the single stored wrapper.
			return instances.GetOrAdd(args, key => wrapperFactory.Create(key));
		}
	}
}
