/*
 * Collects, into a reactive list exposed read-only, the assemblies whose simple names begin with
 * TordaLor or PoeBot. At construction the tracker first replays the assemblies already loaded in
 * the current AppDomain. It then follows AssemblyLoad events for assemblies loaded later. The
 * subscription is added to Anchors.
 */
using System;
using System.Diagnostics;
using System.Reactive.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Loader;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Services;

internal sealed class AssemblyTracker : DisposableReactiveObjectWithLogger, IAssemblyTracker
{
    private readonly ReactiveList<Assembly> assemblies;

    public AssemblyTracker()
    {
        assemblies = new ReactiveList<Assembly>();

        {
            var domain = AppDomain.CurrentDomain;

            Log.AddSuffix($" AppDomain: \"{domain.FriendlyName}");

            Log.Info($"AppDomain:\r\n{new { Domain = domain, domain.Id, domain.BaseDirectory, domain.IsFullyTrusted, domain.MonitoringTotalAllocatedMemorySize, domain.MonitoringTotalProcessorTime }}");

            // Defer delays the GetAssemblies call until subscription, so the snapshot is taken
            // when Subscribe runs below, inside the constructor.
            var loadedAssemblies = Observable.Defer(() => domain.GetAssemblies().ToObservable());
            // Concat subscribes here only after the snapshot has been pushed, so the AssemblyLoad
            // handler is attached at that point.
            var newAssemblies = Observable.FromEventPattern<AssemblyLoadEventHandler, AssemblyLoadEventArgs>(x => domain.AssemblyLoad += x, x => domain.AssemblyLoad -= x)
                .Select(x => x.EventArgs.LoadedAssembly);

            loadedAssemblies
                .Concat(newAssemblies)
                .Where(assembly =>
                {
                    var assemblyName = assembly.GetName();
                    // Only names starting with TordaLor or PoeBot are kept. The match is
                    // case-sensitive and uses the current culture.
                    if (assemblyName.Name.StartsWith("TordaLor") ||
                        assemblyName.Name.StartsWith("PoeBot"))
                    {
                        return true;
                    }

                    // The check skips building the interpolated message when debug logging is off.
                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug($"Ignoring assembly {assembly}");
                    }

                    return false;
                })
                .Subscribe(assembly =>
                {
                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug($"Processing assembly {assembly}");
                    }
                    // Assemblies are appended in arrival order, startup ones first, and nothing
                    // here removes duplicates.
                    assemblies.Add(assembly);
                })
                .AddTo(Anchors);
        }
    }

    public IReadOnlyReactiveList<Assembly> Assemblies => assemblies;
}
