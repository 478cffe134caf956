/*
 * Keeps a reactive list of the assemblies in the current application domain whose names start with
 * one of three prefixes read from StringResources. The constructor logs details of the domain,
 * then builds one sequence: the assemblies already loaded, followed by each assembly raised by
 * later AssemblyLoad events. It filters that sequence through IsTrackedAssembly and appends each
 * match to the list in HandleAssemblyLoaded. The subscription is added to Anchors.
 */
using System;
using System.Collections.Immutable;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reflection;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Services;

internal sealed class AssemblyTracker : DisposableReactiveObjectWithLogger, IAssemblyTracker
{
	private readonly ReactiveList<Assembly> assemblies = new ReactiveList<Assembly>();

	public IReadOnlyReactiveList<Assembly> Assemblies => assemblies;

	public AssemblyTracker()
	{
		var domain = AppDomain.CurrentDomain;
		Log.AddSuffix(StringResources.GetString(13682) + domain.FriendlyName);
		var domainInfo = new
		{
			Domain = domain,
			domain.Id,
			domain.BaseDirectory,
			domain.IsFullyTrusted,
			domain.MonitoringTotalAllocatedMemorySize,
			domain.MonitoringTotalProcessorTime
		};
		Log.Info($"{StringResources.GetString(13724)}{domainInfo}");

		// Defer takes the GetAssemblies snapshot when the sequence is subscribed, not when it is
		// declared, and Concat attaches the AssemblyLoad handler only after that snapshot has been
		// fully emitted.
		var existingAssemblies = Observable.Defer(() => domain.GetAssemblies().ToObservable());
		var loadedAssemblies = Observable
			.FromEventPattern<AssemblyLoadEventHandler, AssemblyLoadEventArgs>(
				handler => domain.AssemblyLoad += handler,
				handler => domain.AssemblyLoad -= handler)
			.Select(x => x.EventArgs.LoadedAssembly);

		existingAssemblies
			.Concat(loadedAssemblies)
			.Where(IsTrackedAssembly)
			.Subscribe(HandleAssemblyLoaded)
			.AddTo(Anchors);
	}

	private bool IsTrackedAssembly(Assembly assembly)
	{
		AssemblyName assemblyName = assembly.GetName();
		// A match on any one of the three prefixes is enough to track the assembly.
		if (assemblyName.Name.StartsWith(StringResources.GetString(13798)) || assemblyName.Name.StartsWith(StringResources.GetString(13337)) || assemblyName.Name.StartsWith(StringResources.GetString(13332)))
		{
			return true;
		}
		// The IsDebugEnabled check skips building the interpolated message when debug logging is
		// off.
		if (Log.IsDebugEnabled)
		{
			Log.Debug($"{StringResources.GetString(13373)}{assembly}");
		}
		return false;
	}

	private void HandleAssemblyLoaded(Assembly assembly)
	{
		if (Log.IsDebugEnabled)
		{
			Log.Debug($"{StringResources.GetString(13483)}{assembly}");
		}
		assemblies.Add(assembly);
	}
}
