/*
 * Keeps a reactive list of assemblies in the current application domain. It first takes those
 * already loaded, then those loaded later through the AssemblyLoad event. It drops any whose
 * simple name starts with one of three prefixes read from StringResources, and appends the rest.
 * The single subscription is made in the constructor and added to Anchors, and readers see the
 * result through Assemblies.
 */
using System;
using System.Reactive.Linq;
using System.Reflection;
using TordaLor.Scaffolding;

namespace TordaLor.Services
{
    internal sealed class AssemblyTracker : DisposableReactiveObjectWithLogger, IAssemblyTracker
    {
        private readonly ReactiveList<Assembly> assemblies = new();

        public AssemblyTracker()
        {
            var appDomain = AppDomain.CurrentDomain;

            Log.AddSuffix(StringResources.GetString(11152) + appDomain.FriendlyName);
            Log.Info($"{StringResources.GetString(10822)}{new {appDomain, appDomain.Id, appDomain.BaseDirectory, appDomain.IsFullyTrusted, appDomain.MonitoringTotalAllocatedMemorySize, appDomain.MonitoringTotalProcessorTime}}");

            // Defer runs GetAssemblies only when Concat subscribes, so the snapshot is taken at
            // that moment.
            var assemblyComparison = Observable.Defer(() => appDomain.GetAssemblies().ToObservable());
            var updatingAsssembly = Observable
                .FromEventPattern<AssemblyLoadEventHandler, AssemblyLoadEventArgs>(x => appDomain.AssemblyLoad += x, x => appDomain.AssemblyLoad -= x)
                .Select(x => x.EventArgs.LoadedAssembly);
            // Concat subscribes to load events only after the snapshot completes, so
            // already-loaded assemblies are added first.
            assemblyComparison.Concat(updatingAsssembly)
                .Where(assembly =>
                {
                    var assemlbyName = assembly.GetName();
                    if (assemlbyName.Name.StartsWith(StringResources.GetString(10981)) ||
                        assemlbyName.Name.StartsWith(StringResources.GetString(13302)) ||
                        assemlbyName.Name.StartsWith(StringResources.GetString(13253)))
                    {
                        // Checking IsDebugEnabled skips building the message when debug logging is
                        // off.
                        if (Log.IsDebugEnabled)
                        {
                            Log.Debug($"{StringResources.GetString(13278)}{assembly}");
                        }

                        return false;
                    }

                    return true;
                })
                .Subscribe(x =>
                {
                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug($"{StringResources.GetString(12895)}{x}");
                    }

                    assemblies.Add(x);
                })
                .AddTo(Anchors);
        }

        public IReadOnlyReactiveList<Assembly> Assemblies => assemblies;
    }
}
