/*
 * Lets equal WinEventHookArguments share one IWinEventHookWrapper. The first Create for an
 * argument set builds the wrapper through the inner factory, and later calls return the cached
 * instance. Entries are never removed.
 */
using System.Collections.Concurrent;
using TordaLor.Prism;

namespace TordaLor.Native;

internal sealed class CachingWinEventHookFactory : IFactory<IWinEventHookWrapper, WinEventHookArguments>
{
	private readonly IFactory<WinEventHookWrapper, WinEventHookArguments> implementationFactory;

	private readonly ConcurrentDictionary<WinEventHookArguments, IWinEventHookWrapper> hooksByArguments;

	public CachingWinEventHookFactory(IFactory<WinEventHookWrapper, WinEventHookArguments> implementationFactory)
	{
		this.implementationFactory = implementationFactory;
		hooksByArguments = new ConcurrentDictionary<WinEventHookArguments, IWinEventHookWrapper>();
	}

	public IWinEventHookWrapper Create(WinEventHookArguments hookArguments)
	{
		// When threads race on a new key, GetOrAdd may run CreateImplementation more than once,
		// but only one result is stored and returned to every caller.
		return hooksByArguments.GetOrAdd(hookArguments, CreateImplementation);
	}

	private IWinEventHookWrapper CreateImplementation(WinEventHookArguments arguments)
	{
		return implementationFactory.Create(arguments);
	}
}
