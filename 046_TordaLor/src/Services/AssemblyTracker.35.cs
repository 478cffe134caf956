/*
 * Collects the program's own assemblies into a reactive list. It first takes those already loaded
 * into the current app domain, then adds each assembly loaded later, and keeps only names starting
 * with the TordaLor prefix. All the wiring happens in the constructor, and the list fills as
 * matching assemblies arrive.
 */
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
        // Logs a one-off snapshot of the domain's settings and monitoring totals before tracking
        // starts.
        Log.Info($"App domain: {new { domain, domain.Id, domain.BaseDirectory, domain.IsFullyTrusted, domain.MonitoringTotalAllocatedMemorySize, domain.MonitoringTotalProcessorTime }}");

        var name = $"[{nameof(AppDomain)}] {domain.FriendlyName}";
        Log.AddSuffix(name);

        // Defer runs GetAssemblies at subscription rather than here, and Concat subscribes to the
        // load event only after that snapshot has been replayed.
        var currentAssemblies = Observable.Defer(() => domain.GetAssemblies().ToObservable());
        var monitoredAssemblies = Observable.FromEventPattern<AssemblyLoadEventHandler, AssemblyLoadEventArgs>(x => domain.AssemblyLoad += x, x => domain.AssemblyLoad -= x).Select(x => x.EventArgs.LoadedAssembly);
        currentAssemblies
            .Concat(monitoredAssemblies)
            .Where(x =>
            {
                var assemblyName = x.GetName();
                const string poeAssemblyPrefix = @"TordaLor";
                const string uiAssemblyPrefix = @"Guards";
                // Keeps only names starting with TordaLor; the Guards test can never match such a
                // name, so nothing extra is excluded.
                if (!assemblyName.Name.StartsWith(poeAssemblyPrefix) || assemblyName.Name.StartsWith(uiAssemblyPrefix))
                {
                    if (Log.IsDebugEnabled) Log.Debug($"[AssemblyTracker] Ignored assembly {x}");
                    return false;
                }

                return true;
            })
            .Subscribe(x =>
            {
                if (Log.IsDebugEnabled) Log.Debug($"[AssemblyTracker] Tracked assemblies: {x}");
                // Entries from the initial snapshot are added on the constructor's thread, and
                // later ones on whichever thread raised AssemblyLoad.
                assemblies.Add(x);
            })
            .AddTo(Anchors);
    }

    [UsedImplicitly] public IReadOnlyReactiveList<Assembly> Assemblies => assemblies;
}
