/*
 * Keeps a reactive list of the current application domain's assemblies, both those already loaded
 * when the tracker is built and those loaded afterwards. The constructor logs details of the
 * domain, then feeds a snapshot of the present assemblies, followed by live AssemblyLoad events,
 * through ShouldTrack into HandleAssembly, which appends each survivor to the list that Assemblies
 * exposes. The subscription is registered with Anchors.
 */
using System;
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
            Log.AddSuffix(StringLookup.GetStringById(9933) + appDomain.FriendlyName);
            Log.Info($"{StringLookup.GetStringById(9842)}{new { appDomain, appDomain.Id, appDomain.BaseDirectory, appDomain.IsFullyTrusted, appDomain.MonitoringTotalAllocatedMemorySize, appDomain.MonitoringTotalProcessorTime }}");

            // Defer postpones GetAssemblies until subscription, so the snapshot is taken when
            // Concat subscribes rather than when this line runs.
            var existingAssemblies = Observable.Defer(() => appDomain.GetAssemblies().ToObservable());
            var loadedAssemblies = Observable
                .FromEventPattern<AssemblyLoadEventHandler, AssemblyLoadEventArgs>(
                    handler => appDomain.AssemblyLoad += handler,
                    handler => appDomain.AssemblyLoad -= handler)
                .Select(x => x.EventArgs.LoadedAssembly);

            // Concat subscribes to load events only after the snapshot sequence completes, so
            // snapshot assemblies always come first in the list.
            existingAssemblies
                .Concat(loadedAssemblies)
                .Where(ShouldTrack)
                .Subscribe(HandleAssembly)
                .AddTo(Anchors);
        }

        public IReadOnlyReactiveList<Assembly> Assemblies
        {
            get
            {
                return assemblies;
            }
        }

        private bool ShouldTrack(Assembly assembly)
        {
            var assemblyName = assembly.GetName();
            // Matching is on the simple name only, and a name starting with either looked-up
            // prefix is excluded.
            if (assemblyName.Name.StartsWith(StringLookup.GetStringById(9891)) || assemblyName.Name.StartsWith(StringLookup.GetStringById(9918)))
            {
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"{StringLookup.GetStringById(15460)}{assembly}");
                }

                return false;
            }

            return true;
        }

        private void HandleAssembly(Assembly assembly)
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"{StringLookup.GetStringById(15526)}{assembly}");
            }

            // Nothing checks for duplicates, so the list holds assemblies in arrival order.
            assemblies.Add(assembly);
        }
    }
}
