/*
 * Keeps a reactive list of the current AppDomain's assemblies, leaving out any whose names start
 * with System or Microsoft. The constructor subscribes once to a stream that first replays the
 * assemblies already loaded and then follows the AssemblyLoad event, adding each assembly that
 * passes to the list exposed as Assemblies. The subscription is added to Anchors.
 */
using System;
using System.Collections.Immutable;
using System.Linq;
using System.Reflection;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using ReactiveUI;
using TordaLor.Scaffolding;
using TordaLor.Logging;

namespace TordaLor.Services;

internal sealed class AssemblyTracker : DisposableReactiveObjectWithLogger, IAssemblyTracker
{
    private readonly ReactiveList<Assembly> assemblies;
    public AssemblyTracker()
    {
        assemblies = new ReactiveList<Assembly>();
        var domain = AppDomain.CurrentDomain;

        Log.AddSuffix($"AppDomain: {domain.FriendlyName}");
        Log.Info($@"AppDomain status: {new
        {
            domain,
            domain.Id,
            domain.BaseDirectory,
            domain.IsFullyTrusted,
            domain.MonitoringTotalAllocatedMemorySize,
            domain.MonitoringTotalProcessorTime,
        }}");

        // Defer postpones GetAssemblies until subscription, which happens at the end of this
        // constructor.
        var assemblyAdded = Observable.Defer(
            () => domain.GetAssemblies().ToObservable());

        var assemblyLoaded = Observable
            .FromEventPattern<AssemblyLoadEventHandler, AssemblyLoadEventArgs>(h => domain.AssemblyLoad += h, h => domain.AssemblyLoad -= h)
            .Select(x => x.EventArgs.LoadedAssembly);

        // Concat attaches to the load event only after the snapshot is fully enumerated, so
        // already loaded assemblies enter the list first.
        assemblyAdded
            .Concat(assemblyLoaded)
            .Where(assembly => 
            {
                var assemblyName = assembly.GetName();
                // Prefix test on the simple name: System.Linq and Microsoft.CSharp are skipped,
                // while TordaLor is kept.
                if (!assemblyName.Name.StartsWith("System") && !assemblyName.Name.StartsWith("Microsoft"))
                {
                    return true;
                }

                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"Skipping standard assembly {assembly}");
                }
                return false;
            })
            .Subscribe(assembly =>
            {
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"New Assembly loaded: {assembly}");
                }
                assemblies.Add(assembly);
            })
            .AddTo(Anchors);
    }

    public IReadOnlyReactiveList<Assembly> Assemblies => assemblies;
}
