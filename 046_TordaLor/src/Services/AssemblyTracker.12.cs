using System;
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
        var appDomain = AppDomain.CurrentDomain;
        Log.AddSuffix($"Domain: {appDomain.FriendlyName}");
        Log.Info($"AppDomain: {new { appDomain, appDomain.Id, appDomain.BaseDirectory, appDomain.IsFullyTrusted, appDomain.MonitoringTotalAllocatedMemorySize, appDomain.MonitoringTotalProcessorTime }}");

        // Defer delays the GetAssemblies snapshot until the pipeline is subscribed, so the list
        // reflects what is loaded at that moment.
        var appDomainAssemblies = Observable.Defer(() => appDomain.GetAssemblies().ToObservable());
        var domainEvents = Observable
            .FromEventPattern<AssemblyLoadEventHandler, AssemblyLoadEventArgs>(
                x => appDomain.AssemblyLoad += x,
                x => appDomain.AssemblyLoad -= x)
            .Select(x => x.EventArgs.LoadedAssembly);

        // Concat subscribes to the load event only after the snapshot has been emitted in full, so
        // already-loaded assemblies are added first and later loads follow as they happen.
        appDomainAssemblies.Concat(domainEvents)
            .Where(assembly =>
            {
                var name = assembly.GetName();
                // The culture-sensitive, case-sensitive prefix test admits "PoeTradeX" but rejects
                // "poetrade".
                if (name.Name.StartsWith("TordaLor") || name.Name.StartsWith("PoeTrade") || name.Name.StartsWith("PoeQuality"))
                {
                    return true;
                }

                // Checking IsDebugEnabled first avoids building the interpolated message when
                // debug output is off.
                if (Log.IsDebugEnabled) Log.Debug($"Assembly should not be tracked: {assembly}");
                return false;
            })
            .Subscribe(assembly =>
            {
                if (Log.IsDebugEnabled) Log.Debug($"Tracking assembly: {assembly}");
                // The subscription is added to Anchors, so disposing this tracker stops further
                // additions.
                assemblies.Add(assembly);
            })
            .AddTo(Anchors);
    }

    public IReadOnlyReactiveList<Assembly> Assemblies => assemblies;
}
