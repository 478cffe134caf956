/*
 * Collects the loaded assemblies whose simple names start with TordaLor, EventBinder or
 * PropertyBinder into a reactive list exposed as Assemblies. The constructor logs properties of
 * the current AppDomain. It then subscribes to a sequence that first replays the assemblies
 * already loaded and then follows the domain's AssemblyLoad event. Matching assemblies are
 * appended to the list. The subscription is added to Anchors, so disposing the tracker ends it and
 * detaches the event handler.
 */
using System;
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
        Log.AddSuffix($@"currentDomain: {AppDomain.CurrentDomain.FriendlyName}");
        Log.Info(
            $"Domain props: {new {AppDomain = AppDomain.CurrentDomain, Id = AppDomain.CurrentDomain.Id, BaseDirectory = AppDomain.CurrentDomain.BaseDirectory, IsTrusted = AppDomain.CurrentDomain.IsFullyTrusted, MonitioringSize = AppDomain.CurrentDomain.MonitoringTotalAllocatedMemorySize, ProcTime = AppDomain.CurrentDomain.MonitoringTotalProcessorTime}}");

        // Defer makes GetAssemblies run at subscription time. Concat subscribes to the
        // AssemblyLoad event only after that snapshot has been fully replayed.
        Observable.Defer(() => AppDomain.CurrentDomain.GetAssemblies().ToObservable())
            .Concat(Observable.FromEventPattern<AssemblyLoadEventHandler, AssemblyLoadEventArgs>(
                    x => AppDomain.CurrentDomain.AssemblyLoad += x,
                    x => AppDomain.CurrentDomain.AssemblyLoad -= x
                )
                .Select(x => x.EventArgs.LoadedAssembly)
            )
            .Where(assembly =>
            {
                var name = assembly.GetName();
                // These are prefix matches, so names like TordaLor.Wpf are also kept.
                if (name.Name.StartsWith("TordaLor") ||
                    name.Name.StartsWith("EventBinder") ||
                    name.Name.StartsWith("PropertyBinder")
                   )
                {
                    return true;
                }

                // The guard skips building the interpolated message when debug logging is off.
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"Skipped assembly: {assembly}");
                }

                return false;
            })
            .Subscribe(assembly =>
            {
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"Tracked assembly: {assembly}");
                }

                // This runs on whichever thread raised AssemblyLoad, which may differ from the
                // constructing thread.
                assemblies.Add(assembly);
            })
            .AddTo(Anchors);
    }

    public IReadOnlyReactiveList<Assembly> Assemblies => assemblies;
}
