using System;
using System.Linq;
using System.Reactive.Linq;
using System.Reflection;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Services;

internal sealed class AssemblyTracker : DisposableReactiveObjectWithLogger, IAssemblyTracker
{
    private readonly ReactiveList<Assembly> assemblies;

    public AssemblyTracker()
    {
        assemblies = new ReactiveList<Assembly>();
        var appDomain = AppDomain.CurrentDomain;
        Log.Info($"Monitoring {new { appDomain, appDomain.Id, appDomain.BaseDirectory, appDomain.IsFullyTrusted, appDomain.MonitoringTotalAllocatedMemorySize, appDomain.MonitoringTotalProcessorTime}}");
        Log.AddSuffix("In " + appDomain.FriendlyName);

        // Deferred so the domain is queried when subscribed, not when built; its current
        // assemblies come first, then load events through Concat.
        var existingAssemblies = Observable.Defer(() => appDomain.GetAssemblies().ToObservable());
        // The handler is detached when the subscription, held by Anchors, is disposed.
        var newAssemblies = Observable.FromEventPattern<AssemblyLoadEventHandler, AssemblyLoadEventArgs>(h => appDomain.AssemblyLoad += h, h => appDomain.AssemblyLoad -= h).Select(x => x.EventArgs.LoadedAssembly);

        (existingAssemblies.Concat(newAssemblies))
            .Where(
                a =>
                {
                    AssemblyName assemblyName = a.GetName();
                    // Code-generated assemblies are skipped and never reach the list.
                    if (assemblyName.IsCodeGenerated())
                    {
                        // Skips building the interpolated message when debug logging is off.
                        if (Log.IsDebugEnabled)
                        {
                            Log.Debug($"Found code-generated assembly {assemblyName}, source: {a}");
                        }
                        return false;
                    }

                    return true;
                })
            .Subscribe(a =>
            {
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"Found assembly {a}");
                }
                assemblies.Add(a);

            })
            .AddTo(Anchors);
    }

    public IReadOnlyReactiveList<Assembly> Assemblies => assemblies;
}
