/*
 * Collects the current app domain's assemblies into a reactive list. It first takes those already
 * loaded when the tracker is constructed, then each one loaded afterwards through the AssemblyLoad
 * event. Names starting with "Poe" or "System" are skipped. The subscription is added to Anchors,
 * so disposing the tracker stops the tracking.
 */
using System.Reflection;
using System.Reactive.Linq;
using TordaLor.Logging;
using TordaLor.Scaffolding;
using System.Reactive;

namespace TordaLor.Services;

internal sealed class AssemblyTracker : DisposableReactiveObjectWithLogger, IAssemblyTracker
{
    private readonly ReactiveList<Assembly> assemblies;

    public AssemblyTracker()
    {
        assemblies = new ReactiveList<Assembly>();

        var appDomain = AppDomain.CurrentDomain;
        Log.AddSuffix("AppDomain " + appDomain.FriendlyName);
        Log.Info($"Initializing assembly tracker for app domain: {new { appDomain, appDomain.Id, appDomain.BaseDirectory, appDomain.IsFullyTrusted, appDomain.MonitoringTotalAllocatedMemorySize, appDomain.MonitoringTotalProcessorTime }}");
        // Defer reads GetAssemblies only when subscribed. Concat attaches the AssemblyLoad handler
        // only after that snapshot has been fully enumerated.
        Observable.Defer(() => Observable.ToObservable(appDomain.GetAssemblies()))
            .Concat(Observable.FromEventPattern<AssemblyLoadEventHandler, AssemblyLoadEventArgs>(eh => appDomain.AssemblyLoad += eh, eh => appDomain.AssemblyLoad -= eh)
                .Select(x => x.EventArgs.LoadedAssembly))
            .Where(assembly =>
            {
                var assemblyName = assembly.GetName();
                // For example, "System.Core" fails the check and is logged and dropped, while
                // "TordaLor" passes.
                if (!assemblyName.Name.StartsWith("Poe")
                    && assemblyName.Name.StartsWith("System") == false)
                {
                    return true;
                }

                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"Skipping assembly: {assembly}");
                }

                return false;
            }).Subscribe(assembly =>
            {
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"{assembly}");
                }

                // Runs on whichever thread raised AssemblyLoad, because no scheduler is given.
                assemblies.Add(assembly);
            }).AddTo(Anchors);
    }

    public IReadOnlyReactiveList<Assembly> Assemblies => assemblies;
}
