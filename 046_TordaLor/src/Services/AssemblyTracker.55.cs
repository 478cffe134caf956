/*
 * Keeps a reactive list of the current application domain's assemblies that pass a name-prefix
 * filter, covering both those already loaded and those loaded later. The constructor tags the log
 * with the domain name and logs the domain's details. It then subscribes to a snapshot of the
 * loaded assemblies followed by load events, and each assembly that passes ShouldTrack is appended
 * by HandleAssembly. The subscription is added to Anchors, so disposal stops the tracking.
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
        private readonly ReactiveList<Assembly> assemblies;

        public IReadOnlyReactiveList<Assembly> Assemblies => assemblies;

        public AssemblyTracker()
        {
            assemblies = new ReactiveList<Assembly>();
            var appDomain = AppDomain.CurrentDomain;
            Log.AddSuffix(bfoshccovl.omrymuovvq(29145) + appDomain.FriendlyName);
            Log.Info(bfoshccovl.omrymuovvq(29183) + new
            {
                appDomain,
                appDomain.Id,
                appDomain.BaseDirectory,
                appDomain.IsFullyTrusted,
                appDomain.MonitoringTotalAllocatedMemorySize,
                appDomain.MonitoringTotalProcessorTime
            });
            // Defer postpones the snapshot until subscription, so GetAssemblies runs when Concat
            // subscribes.
            IObservable<Assembly> observable = Observable.Defer(() => appDomain.GetAssemblies().ToObservable());
            IObservable<Assembly> observable2 = Observable.FromEventPattern<AssemblyLoadEventHandler, AssemblyLoadEventArgs>(
                    handler => appDomain.AssemblyLoad += handler,
                    handler => appDomain.AssemblyLoad -= handler)
                .Select(x => x.EventArgs.LoadedAssembly);
            observable.Concat(observable2).Where(ShouldTrack).Subscribe(HandleAssembly)
                .AddTo(Anchors);
        }

        private bool ShouldTrack(Assembly assembly)
        {
            AssemblyName assemblyName = assembly.GetName();
            // An assembly is kept if its name starts with either prefix; any other assembly is
            // logged at debug level and dropped.
            if (assemblyName.Name.StartsWith(bfoshccovl.omrymuovvq(29031))
                || assemblyName.Name.StartsWith(bfoshccovl.omrymuovvq(29034)))
                return true;
            if (Log.IsDebugEnabled)
                Log.Debug(bfoshccovl.omrymuovvq(29206) + assembly);
            return false;
        }

        private void HandleAssembly(Assembly assembly)
        {
            if (Log.IsDebugEnabled)
                Log.Debug(bfoshccovl.omrymuovvq(29273) + assembly);
            assemblies.Add(assembly);
        }
    }
}
