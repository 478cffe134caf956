/*
 * Tracks loaded assemblies in the current application domain whose names do not start with
 * "System." or "Microsoft.", and exposes them as a reactive list. The constructor builds one
 * stream that first replays the assemblies already loaded and then follows the AssemblyLoad event.
 * Each item passes the name filter and is appended to the list. Disposing the tracker ends the
 * subscription through Anchors.
 */
using System;
using System.Linq;
using System.Reactive.Linq;
using System.Reflection;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Services
{
    internal sealed class NonSystemAssemblyTracker : DisposableReactiveObjectWithLogger,
        IAssemblyTracker
    {
        private readonly ReactiveList<Assembly> assemblies;

        public NonSystemAssemblyTracker()
        {
            assemblies = new ReactiveList<Assembly>();

            var domain = AppDomain.CurrentDomain;

            Log.AddSuffix($"AppDomain: {domain.FriendlyName}");

            Log.Info(
                $"App domain info: {new { Name = domain, domain.Id, BaseDir = domain.BaseDirectory, domain.IsFullyTrusted, domain.MonitoringTotalAllocatedMemorySize, domain.MonitoringTotalProcessorTime }}");

            // Defer takes the GetAssemblies snapshot only at subscription. Concat attaches the
            // AssemblyLoad handler only after that snapshot has been fully emitted, and the
            // handler is detached when the subscription is disposed.
            var assemblySource = Observable.Defer(() =>
                    domain.GetAssemblies().ToObservable())
                .Concat(Observable
                    .FromEventPattern<AssemblyLoadEventHandler,
                        AssemblyLoadEventArgs>(
                        handler => domain.AssemblyLoad +=
                            handler,
                        handler => domain.AssemblyLoad -=
                            handler).Select(x => x.EventArgs.LoadedAssembly));

            assemblySource.Where(IsTrackedAssembly).Subscribe(HandleAssembly).AddTo(Anchors);
        }

        public Scaffolding.IReadOnlyReactiveList<Assembly> Assemblies =>
            assemblies;

        private bool IsTrackedAssembly(Assembly assembly)
        {
            var assemblyName = assembly.GetName();
            // The prefixes include the trailing dot, so "System.Core" is skipped while "System"
            // and "mscorlib" are kept.
            if (!assemblyName.Name.StartsWith("System.") &&
                !assemblyName.Name.StartsWith("Microsoft."))
                return true;
            if (Log.IsDebugEnabled)
                Log.Debug($"Skipping system assembly {assembly}");

            return false;
        }

        private void HandleAssembly(Assembly assembly)
        {
            if (Log.IsDebugEnabled)
                Log.Debug($"Found new assembly {assembly}");
            // Assemblies are appended in arrival order, with no duplicate check.
            assemblies.Add(assembly);
        }
    }
}
