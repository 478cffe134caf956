/*
 * Collects the loaded assemblies whose simple names start with "TordaLor" or "MoreFluent" into a
 * reactive list, exposed read-only as Assemblies. The constructor joins the assemblies already in
 * the current domain with those raised later by its AssemblyLoad event, runs each through Filter,
 * and adds the ones that pass in Report. The subscription is added to Anchors.
 */
using System;
using System.Reactive.Linq;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Services;

internal sealed class AssemblyTracker : DisposableReactiveObjectWithLogger, IAssemblyTracker
{
    private readonly ReactiveList<System.Reflection.Assembly> assemblies = new();

    public AssemblyTracker()
    {
        var domain = AppDomain.CurrentDomain;
        Log.Info($"Tracking domain {new { Domain = domain, domain.Id, domain.BaseDirectory, domain.IsFullyTrusted, domain.MonitoringTotalAllocatedMemorySize, domain.MonitoringTotalProcessorTime }}");
        Log.AddSuffix($"Domain {domain.FriendlyName}");
        // Defer postpones the GetAssemblies call until subscription, so the snapshot is taken at
        // that moment.
        var existingAssemblies = Observable.Defer(() => domain.GetAssemblies().ToObservable());
        var loadedAssemblies = Observable
            .FromEventPattern<AssemblyLoadEventHandler, AssemblyLoadEventArgs>(x => domain.AssemblyLoad += x, x => domain.AssemblyLoad -= x)
            .Select(x => x.EventArgs.LoadedAssembly);

        // Concat emits the whole snapshot first and subscribes to the load events only after it
        // completes.
        existingAssemblies
            .Concat(loadedAssemblies)
            .Where(Filter)
            .Subscribe(Report)
            .AddTo(Anchors);
    }

    private bool Filter(System.Reflection.Assembly assembly)
    {
        var assemblyName = assembly.GetName();
        // Matching is a case-sensitive prefix test on the simple name, so "TordaLorX" is also
        // tracked.
        if (!(assemblyName.Name.StartsWith("TordaLor") || assemblyName.Name.StartsWith("MoreFluent")))
        {
            // The guard skips building the interpolated message when debug logging is off.
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"Skipping assembly {assembly}, reason: excluded by name");
            }
            return false;
        }

        return true;
    }

    private void Report(System.Reflection.Assembly assembly)
    {
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"Tracking assembly: {assembly}");
        }

        assemblies.Add(assembly);
    }

    /// <summary>
    /// Callers get only the read-only interface.
    /// </summary>
    public IReadOnlyReactiveList<System.Reflection.Assembly> Assemblies => assemblies;
}
