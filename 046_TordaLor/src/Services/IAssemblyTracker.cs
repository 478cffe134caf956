/*
 * Keeps a reactive list of loaded assemblies whose simple names start with one of three prefixes.
 * The constructor logs app-domain details, then emits the assemblies already in the domain,
 * followed by each one the AssemblyLoad event reports. Each is checked by name, and matches are
 * appended to the list. The subscription is added to Anchors, so disposing the tracker stops
 * listening. The interface offers a lazily created process-wide instance.
 */
using System;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Reflection;
using DynamicData;
using DynamicData.Aggregation;
using DynamicData.Binding;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Services;

internal sealed class PrefixFilteredAssemblyTracker : DisposableReactiveObjectWithLogger, IAssemblyTracker
{
    private readonly ReactiveList<Assembly> assemblies = new();
        
    public PrefixFilteredAssemblyTracker()
    {
        var domain = AppDomain.CurrentDomain;
        Log.Info($"App domain: {(new { domain, domain.Id, domain.BaseDirectory, domain.IsFullyTrusted, domain.MonitoringTotalAllocatedMemorySize, domain.MonitoringTotalProcessorTime })}");
        Log.AddSuffix($"App domain: {domain.FriendlyName}");

        // Defer delays the GetAssemblies snapshot until subscription rather than taking it when
        // the observable is built.
        var initialAssemblies = Observable.Defer(() => domain.GetAssemblies().ToObservable());
        // The handler is attached to AssemblyLoad on subscribe and detached when the subscription
        // is disposed.
        var newAssemblies = Observable
            .FromEventPattern<AssemblyLoadEventHandler, AssemblyLoadEventArgs>(h => domain.AssemblyLoad += h, h => domain.AssemblyLoad -= h)
            .Select(x => x.EventArgs.LoadedAssembly);

        // Concat subscribes to load events only after the snapshot completes, so already-loaded
        // assemblies enter the list first.
        initialAssemblies.Concat(newAssemblies)
            .Where(
                assembly =>
                {
                    var assemblyName = assembly.GetName();
                    // Only names starting with one of these prefixes are kept. The match is
                    // case-sensitive and ordinal by culture defaults, so "tordalor" is skipped.
                    if (!assemblyName.Name.StartsWith("TordaLor") 
                        && !assemblyName.Name.StartsWith("PoeUi") 
                        && !assemblyName.Name.StartsWith("UIKit"))
                    {
                        // Checking IsDebugEnabled first skips building the interpolated message
                        // when debug logging is off.
                        if (Log.IsDebugEnabled) Log.Debug($"Skipping custom assembly: {assembly}");
                        return false;
                    }

                    return true;
                })
            .Subscribe(assembly =>
            {
                if (Log.IsDebugEnabled) Log.Debug($"Instantiated Custom assembly: {assembly}");
                // No scheduler is applied, so Add runs on the constructor thread for initial
                // assemblies and on the loading thread for later ones.
                assemblies.Add(assembly);
            })
            .AddTo(Anchors);
    }

    public IReadOnlyReactiveList<Assembly> Assemblies => assemblies;
}

public interface IAssemblyTracker
{
    /// <summary>
    /// Lazy's default thread-safe mode yields one instance even under concurrent first access.
    /// </summary>
    private static readonly Lazy<IAssemblyTracker> InstanceSupplier = new(() => new AssemblyTracker());

    /// <summary>
    /// Process-wide tracker, created on first use.
    /// </summary>
    static IAssemblyTracker Instance => InstanceSupplier.Value;

    IReadOnlyReactiveList<Assembly> Assemblies { get; }
}
