/*
 * Keeps a list of the assemblies in the current AppDomain, leaving out those whose names start
 * with TordaLor or SystemTrayGame. The constructor logs the domain's details and then subscribes
 * once. Assemblies already loaded are replayed first, and later AssemblyLoad events follow. Each
 * one passes the name filter before it is added to the list. The subscription is tied to Anchors,
 * so disposing the tracker ends it.
 */
using System;
using System.Linq;
using System.Reactive.Linq;
using System.Reflection;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Services;

internal sealed class AssemblyTracker : DisposableReactiveObjectWithLogger, IAssemblyTracker
{
    private readonly ReactiveList<Assembly> assemblies = new ReactiveList<Assembly>();

    public AssemblyTracker()
    {
        var domain = AppDomain.CurrentDomain;

        Log.AddSuffix($"AppDomain: {domain.FriendlyName}");

        Log.Info($"AppDomain {new { Domain = domain, domain.Id, domain.BaseDirectory, domain.IsFullyTrusted, TotalAllocatedMemorySize = domain.MonitoringTotalAllocatedMemorySize, TotalProcessorTime = domain.MonitoringTotalProcessorTime }}");
            
        // Defer postpones GetAssemblies until subscription, so the snapshot is taken when the
        // pipeline below starts.
        var assembliesLoaded = Observable.Defer(() => domain.GetAssemblies().ToObservable());

        var assemblyLoads = 
            Observable.FromEventPattern<AssemblyLoadEventHandler, AssemblyLoadEventArgs>(
                h => domain.AssemblyLoad += h,
                h => domain.AssemblyLoad -= h)
            .Select(x => x.EventArgs.LoadedAssembly);

        // Concat subscribes to the load events only after the snapshot sequence has completed.
        assembliesLoaded.Concat(assemblyLoads)
            .Where(x =>
            {
                var assemblyName = x.GetName();
                
                // Assemblies whose names start with TordaLor or SystemTrayGame are only logged
                // and are never tracked; all others pass.
                if (assemblyName.Name.StartsWith("TordaLor") == false &&
                    assemblyName.Name.StartsWith("SystemTrayGame") == false)
                {
                    return true;
                }

                if (Log.IsDebugEnabled) Log.Debug($@"Assembly was loaded: {x}");
                return false;
            })
            .Subscribe(x =>
            {
                if (Log.IsDebugEnabled) Log.Debug($@"Tracking assembly: {x}");
                assemblies.Add(x);
            }).AddTo(Anchors);
    }

    /// <summary>
    /// Callers get a read-only view of the same list that the subscription keeps filling.
    /// </summary>
    public IReadOnlyReactiveList<Assembly> Assemblies => assemblies;
}
