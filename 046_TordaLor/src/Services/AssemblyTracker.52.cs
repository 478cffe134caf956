/*
 * Collects the assemblies loaded into the current application domain into a reactive list: first
 * those already loaded, then each one loaded afterwards, skipping names that start with "System"
 * or "Microsoft". The constructor tags the log with the domain's friendly name, logs the domain's
 * details, and then wires a single subscription into Anchors.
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
        private readonly ReactiveList<Assembly> assemblies = new();
        public AssemblyTracker()
        {
            var currentDomain = AppDomain.CurrentDomain;
            Log.AddSuffix("#" + currentDomain.FriendlyName);
            Log.Info($"[DomainTracker] CurrentDomain = {new {currentDomain, currentDomain.Id, currentDomain.BaseDirectory, currentDomain.IsFullyTrusted, currentDomain.MonitoringTotalAllocatedMemorySize, currentDomain.MonitoringTotalProcessorTime}}");

            // Defer takes the GetAssemblies snapshot only when the chain is subscribed, not when
            // this line runs.
            var initial = Observable.Defer(() => currentDomain.GetAssemblies().ToObservable());
            var loaded = Observable
                .FromEventPattern<AssemblyLoadEventHandler, AssemblyLoadEventArgs>(
                    x => currentDomain.AssemblyLoad += x,
                    x => currentDomain.AssemblyLoad -= x)
                .Select(x => x.EventArgs.LoadedAssembly);

            // Concat subscribes to the load event only after the snapshot has been fully replayed.
            initial.Concat(loaded)
                .Where(
                    assembly =>
                    {
                        var assemblyName = assembly.GetName();
                        // This is a plain prefix match, so "System.Linq" and "Microsoft.CSharp"
                        // are dropped and "TordaLor" is kept, but "SystemX" would be dropped too.
                        var result = !assemblyName.Name.StartsWith("System") &&
                            !assemblyName.Name.StartsWith("Microsoft");
                        if (!result)
                        {
                            Log.Debug($"[DomainTracker] Ignoring '{assembly}'");
                        }
                        return result;
                    })
                .Subscribe(assembly =>
                {
                    Log.Debug($"[DomainTracker] Detected '{assembly}'");
                    // For later loads, this runs on whichever thread raised AssemblyLoad.
                    assemblies.Add(assembly);
                })
                .AddTo(Anchors);
        }

        public IReadOnlyReactiveList<Assembly> Assemblies => assemblies;
    }
}
