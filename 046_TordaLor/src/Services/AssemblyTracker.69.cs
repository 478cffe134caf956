/*
 * Keeps a reactive list of the assemblies in the current app domain, skipping those whose names
 * begin with "System" or "Microsoft". The constructor builds one stream: the assemblies already
 * loaded, then each assembly later raised by the AssemblyLoad event. Each assembly that passes the
 * filter is appended in arrival order.
 */
using System;
using System.Linq;
using System.Reactive.Linq;
using System.Reflection;
using JetBrains.Annotations;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Services;

internal sealed class AssemblyTracker : DisposableReactiveObjectWithLogger, IAssemblyTracker
{
    private readonly ReactiveList<Assembly> assemblies = new ReactiveList<Assembly>();

    public AssemblyTracker()
    {
        var domain = AppDomain.CurrentDomain;
        Log.AddSuffix($"Domain: {domain.FriendlyName}");
        Log.Info($"Initializing assembly tracker, domain info: {(new
        {
            Domain = domain,
            ID = domain.Id,
            domain.BaseDirectory,
            domain.IsFullyTrusted,
            domain.MonitoringTotalAllocatedMemorySize,
            domain.MonitoringTotalProcessorTime,
        })}");

        // Defer postpones GetAssemblies until subscription, so the snapshot is taken when Concat
        // subscribes, not when this line runs.
        var initialAssemblies = Observable.Defer(() => domain.GetAssemblies().ToObservable());
        var assemblyLoaded = Observable
                             .FromEventPattern<AssemblyLoadEventHandler, AssemblyLoadEventArgs>(x => domain.AssemblyLoad += x, x => domain.AssemblyLoad -= x)
                             .Select(x => x.EventArgs.LoadedAssembly);

        // Concat subscribes to AssemblyLoad only after the snapshot completes; the subscription is
        // registered in Anchors.
        initialAssemblies.Concat(assemblyLoaded)
                         .Where(ShouldTrack)
                         .Subscribe(OnAssemblyLoaded)
                         .AddTo(Anchors);
    }

    [NotNull]
    public IReadOnlyReactiveList<Assembly> Assemblies => assemblies;

    private bool ShouldTrack(Assembly assembly)
    {
        var assemblyName = assembly.GetName();
        // StartsWith is a plain prefix test, so "Microsoft.CSharp" and "SystemTools.Lib" are both
        // excluded.
        if (assemblyName.Name.StartsWith("System") || assemblyName.Name.StartsWith("Microsoft"))
        {
            // Checking IsDebugEnabled first skips formatting the message when debug logging is
            // off.
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"Filtering-out framework assembly {assembly}");
            }

            return false;
        }

        return true;
    }

    private void OnAssemblyLoaded(Assembly assembly)
    {
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"Loaded Assembly: {assembly}");
        }

        assemblies.Add(assembly);
    }
}
