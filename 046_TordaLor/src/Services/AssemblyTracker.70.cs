/*
 * Keeps a growing list of the assemblies in the current app domain. Assemblies already loaded are
 * emitted first, followed by each later load event. Names with either of two generated-code
 * prefixes are dropped, and the rest are appended to a reactive list exposed read-only.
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
            var currentDomain = AppDomain.CurrentDomain;
            Log.AddSuffix("assembly: " + currentDomain.FriendlyName);
            Log.Info($"Subscribing to current app domain, {new { AppDomain = currentDomain, currentDomain.Id, currentDomain.BaseDirectory, currentDomain.IsFullyTrusted, currentDomain.MonitoringTotalAllocatedMemorySize, currentDomain.MonitoringTotalProcessorTime }}");

            // Defer postpones GetAssemblies until subscription, so the snapshot is taken when
            // Concat starts rather than when this observable is built.
            var currentAssemblies = Observable.Defer(() => currentDomain.GetAssemblies().ToObservable());
            var assemblyLoad = Observable.FromEventPattern<AssemblyLoadEventHandler, AssemblyLoadEventArgs>(h => currentDomain.AssemblyLoad += h, h => currentDomain.AssemblyLoad -= h)
                .Select(x => x.EventArgs.LoadedAssembly);

            // Concat switches to load events only after the snapshot sequence completes, and the
            // subscription is kept in Anchors instead of being dropped.
            var subscription = currentAssemblies.Concat(assemblyLoad).Where(FilterAssemblies).Subscribe(TrackAssembly);
            Anchors.Add(subscription);
        }

        public IReadOnlyReactiveList<Assembly> Assemblies => assemblies;
        
        private bool FilterAssemblies(Assembly a)
        {
            var assemblyName = a.GetName();
            if (assemblyName.Name.StartsWith("XamlGeneratedNamespace") || assemblyName.Name.StartsWith("XsdGenNamespace"))
            {
                // Checking IsDebugEnabled first avoids building the interpolated message when
                // debug logging is off.
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"Skippping debug assembly: {a}");
                }
                return false;
            }

            return true;
        }

        private void TrackAssembly(Assembly a)
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"Tracking assembly: {a}");
            }
            assemblies.Add(a);
        }
    }
}
