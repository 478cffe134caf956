/*
 * Keeps a growing list of the assemblies in the current application domain, leaving out those
 * whose simple name starts with TordaLor or Native. Assemblies already loaded are replayed first,
 * then AssemblyLoad events supply later ones. Both pass through one filter into the reactive list
 * exposed as Assemblies. The whole subscription is built in the constructor and added to Anchors,
 * which ties its lifetime to the tracker's.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Linq;
using System.Reactive.Linq;
using System.Reflection;
using System.Reflection.Metadata;
using System.Runtime.CompilerServices;
using log4net.Repository.Hierarchy;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Services;

/// <summary>
/// Collects every assembly in the current domain, both those already loaded and those loaded later,
/// except names starting with TordaLor or Native.
/// </summary>
internal sealed class AssemblyTracker : DisposableReactiveObjectWithLogger, IAssemblyTracker
{
    private readonly ReactiveList<Assembly> assemblies = new();
    
    public AssemblyTracker()
    {
        var currentDomain = AppDomain.CurrentDomain;
        Log.AddSuffix($"Domain: {currentDomain.FriendlyName}");
        Log.Info($"Tracking domain: {new { currentDomain, currentDomain.Id, currentDomain.BaseDirectory, currentDomain.IsFullyTrusted, currentDomain.MonitoringTotalAllocatedMemorySize, currentDomain.MonitoringTotalProcessorTime }}");
        // Defer calls GetAssemblies only on subscription, so the snapshot is taken when the chain
        // below subscribes, inside this constructor.
        var initialAssemblies = Observable
            .Defer(() => currentDomain.GetAssemblies().ToObservable());

        var loadedAssemblies = Observable.FromEventPattern<AssemblyLoadEventHandler, AssemblyLoadEventArgs>(
                    x => currentDomain.AssemblyLoad += x,
                    x => currentDomain.AssemblyLoad -= x)
                .Select(x => x.EventArgs.LoadedAssembly);

        // Concat subscribes to AssemblyLoad only after the snapshot sequence completes, so the
        // initial assemblies come first in the list.
        Observable.Concat(initialAssemblies, loadedAssemblies)
            .Where(x =>
            {
                var assemblyName = x.GetName();
                if (assemblyName.Name.StartsWith(nameof(TordaLor)) || assemblyName.Name.StartsWith(nameof(Native)))
                {
                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug($"Skipping assembly: {x}");
                    }
                    return false;
                }

                return true;
            })
            .Subscribe(x =>
            {
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"Adding assembly to tracking: {x}");
                }
                // For later assemblies this runs on whichever thread raised AssemblyLoad.
                assemblies.Add(x);
            })
            .AddTo(Anchors);
    }

    public IReadOnlyReactiveList<Assembly> Assemblies => assemblies;
}
