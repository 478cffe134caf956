/*
 * Gathers the current AppDomain's assemblies whose names start with one of three fixed prefixes
 * into an observable list. One subscription, made in the constructor, first replays the assemblies
 * already loaded and then follows AssemblyLoad events. Each assembly passes a name filter before
 * it is appended, and the subscription lasts until the tracker is disposed.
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
    private readonly ReactiveList<Assembly> assemblies = new();

    public AssemblyTracker()
    {
        var domain = AppDomain.CurrentDomain;
        Log.AddSuffix("AppDomain: " + domain.FriendlyName);
        Log.Info($"Initializing tracker for AppDomain: {new { domain, domain.Id, domain.BaseDirectory, domain.IsFullyTrusted, domain.MonitoringTotalAllocatedMemorySize, domain.MonitoringTotalProcessorTime }}");
        
        // Defer postpones GetAssemblies until subscription, so the snapshot is taken when the
        // pipeline below is wired up.
        var loaded = Observable.Defer(() => domain.GetAssemblies().ToObservable());
        var loadEvent = Observable
            .FromEventPattern<AssemblyLoadEventHandler, AssemblyLoadEventArgs>(h => domain.AssemblyLoad += h, h => domain.AssemblyLoad -= h)
            .Select(x => x.EventArgs.LoadedAssembly);
        // Concat subscribes to load events only after the snapshot completes, so preloaded
        // assemblies come first; AddTo(Anchors) detaches the AssemblyLoad handler on disposal.
        loaded.Concat(loadEvent)
            .Where(OnBeforeInitializeAssembly)
            .Subscribe(OnAfterInitializeAssembly)
            .AddTo(Anchors);
    }

    public IReadOnlyReactiveList<Assembly> Assemblies => assemblies;

    /// <summary>
    /// Where predicate: for example "System.Linq" fails all three prefix checks, so it is logged at
    /// debug level and skipped.
    /// </summary>
    private bool OnBeforeInitializeAssembly(Assembly assembly)
    {
        var assemblyName = assembly.GetName();
        if (!assemblyName.Name.StartsWith("RestSharp")
            && !assemblyName.Name.StartsWith("TordaLor")
            && !assemblyName.Name.StartsWith("Poe.RePoE"))
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"Skipping assembly initialization - {assembly}");
            }
            return false;
        }

        return true;
    }

    private void OnAfterInitializeAssembly(Assembly assembly)
    {
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"Initialized assembly - {assembly}");
        }
        assemblies.Add(assembly);
    }
}
