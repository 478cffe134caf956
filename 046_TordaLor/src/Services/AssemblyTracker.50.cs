/*
 * Keeps a live list of the assemblies in the current application domain. On construction it logs
 * domain details, replays the assemblies already loaded and then each later AssemblyLoad event,
 * drops those whose names start with TordaLor or PoeHUD, and appends the rest to a reactive list
 * exposed read-only.
 */
using System;
using System.Linq;
using System.Reactive.Linq;
using System.Reflection;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Services
{
    internal sealed class AssemblyTracker : DisposableReactiveObjectWithLogger, IAssemblyTracker
    {
        private readonly ReactiveList<Assembly> assemblies = new ReactiveList<Assembly>();

        public AssemblyTracker()
        {
            var appDomain = AppDomain.CurrentDomain;
            Log.Info($"Current appdomain: {new
            {
                appDomain, 
                appDomain.Id, 
                appDomain.BaseDirectory,
                appDomain.IsFullyTrusted,
                appDomain.MonitoringTotalAllocatedMemorySize,
                appDomain.MonitoringTotalProcessorTime,
            }}");
            // Tags later log lines with the domain's friendly name.
            Log.AddSuffix($"@{appDomain.FriendlyName}");
            // Defer delays GetAssemblies until subscription, which happens at the end of this
            // constructor.
            var existingAssemblies = Observable
                .Defer(() => appDomain.GetAssemblies().ToObservable());
            var newAssemblies = Observable.FromEventPattern<AssemblyLoadEventHandler, AssemblyLoadEventArgs>(
                    x => appDomain.AssemblyLoad += x,
                    x => appDomain.AssemblyLoad -= x)
                .Select(x => x.EventArgs.LoadedAssembly);

            // Concat listens for load events only after the snapshot sequence completes, so
            // existing assemblies are added first.
            existingAssemblies
                .Concat(newAssemblies)
                .Where(assembly =>
                {
                    var assemblyName = assembly.GetName();
                    // StartsWith here is case-sensitive: TordaLor.Core is skipped, while
                    // tordalor.Core is kept.
                    if (assemblyName.Name.StartsWith("TordaLor") ||
                        assemblyName.Name.StartsWith("PoeHUD"))
                    {
                        if (Log.IsDebugEnabled)
                        {
                            Log.Debug($"Skipping assembly {assembly}");
                        }

                        return false;
                    }

                    return true;
                })
                .Subscribe(assembly =>
                {
                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug($"[Assembly-Discovered] Assembly: {assembly}");
                    }

                    assemblies.Add(assembly);
                })
                .AddTo(Anchors);
        }

        public IReadOnlyReactiveList<Assembly> Assemblies => assemblies;
    }
}
