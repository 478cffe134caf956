/*
 * Collects the assemblies loaded in the current application domain into a reactive list, then
 * keeps adding assemblies as later load events arrive. At construction it logs details of the
 * domain, builds a stream of the already loaded assemblies followed by a stream of load events,
 * and drops assemblies whose names start with either of two prefixes. Each remaining assembly is
 * appended through passTask, and the subscription is registered with Anchors.
 */
using System;
using System.Linq;
using System.Reactive;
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
        Log.Info($"Current AppDomain: {new { appDomain, appDomain.Id, appDomain.BaseDirectory, appDomain.IsFullyTrusted, appDomain.MonitoringTotalAllocatedMemorySize, appDomain.MonitoringTotalProcessorTime }}");
        // Defer takes the GetAssemblies snapshot when the stream is subscribed, not when it is
        // declared.
        var loadedAssemblies = Observable.Defer(() => appDomain.GetAssemblies().ToObservable());
        var newlyLoadedAssemblies = Observable
            .FromEventPattern<AssemblyLoadEventHandler, AssemblyLoadEventArgs>(handler => appDomain.AssemblyLoad += handler,
                handler => appDomain.AssemblyLoad -= handler)
            .Select(x => x.EventArgs.LoadedAssembly);

        // Concat subscribes to load events only after the snapshot completes, so preloaded
        // assemblies are listed first.
        loadedAssemblies.Concat(newlyLoadedAssemblies)
            .Where(assembly =>
            {
                var name = assembly.GetName();
                if (name.Name.StartsWith("testhost")
                    || name.Name.StartsWith("@0xA9"))
                {
                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug($"Skipping assembly check for {assembly}");
                    }
                    return false;
                }

                return true;
            })
            .Subscribe(x => passTask(x))
            .AddTo(Anchors);
    }

    private void passTask(Assembly x)
    {
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"Discovered new assembly: {x}");
        }
        // Appends in arrival order with no duplicate check.
        assemblies.Add(x);
    }

    public IReadOnlyReactiveList<Assembly> Assemblies => assemblies;
}
