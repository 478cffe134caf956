/*
 * Collects assemblies into a reactive list: first those already loaded in the current AppDomain,
 * then any loaded later, as reported by its AssemblyLoad event. Both sources feed one Rx stream
 * that keeps only assemblies whose simple name starts with one of three prefixes from
 * StringDecoder. Each accepted assembly is appended to the list in arrival order, and the
 * subscription is added to Anchors.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Reactive.Linq;
using System.Reflection;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Services
{
    internal sealed class AssemblyTracker : DisposableReactiveObjectWithLogger, IAssemblyTracker
    {
        private readonly ReactiveList<Assembly> assemblies;

        public AssemblyTracker()
        {
            assemblies = new ReactiveList<Assembly>();
            var appDomain = AppDomain.CurrentDomain;

            // The log suffix carries the AppDomain's friendly name, so entries from different
            // domains can be told apart.
            Log.AddSuffix(StringDecoder.GetString(19318) + appDomain.FriendlyName);
            Log.Info($"AppDomain initialized : {new {appDomain, appDomain.Id, appDomain.BaseDirectory, appDomain.IsFullyTrusted, appDomain.MonitoringTotalAllocatedMemorySize, appDomain.MonitoringTotalProcessorTime}}");

            var appDomainAssemblyLoadStream = Observable.FromEventPattern<AssemblyLoadEventHandler, AssemblyLoadEventArgs>(h => appDomain.AssemblyLoad += h, h => appDomain.AssemblyLoad -= h)
                .Select(x => x.EventArgs.LoadedAssembly);

            // Defer calls GetAssemblies at subscription time rather than when the pipeline is
            // built. Concat subscribes to the load event only after that snapshot has been fully
            // emitted.
            var dynamicAssemblyStream = Observable.Defer(() => Observable.ToObservable(appDomain.GetAssemblies()))
                .Concat(appDomainAssemblyLoadStream)
                .Where(FilterAssembly);

            dynamicAssemblyStream.Subscribe(AttachAssembly)
                .AddTo(Anchors);
        }

        public IReadOnlyReactiveList<Assembly> Assemblies => assemblies;

        /// <summary>
        /// Returns true to keep an assembly; any name matching none of the three prefixes is
        /// dropped and logged at debug level.
        /// </summary>
        private bool FilterAssembly(Assembly assembly)
        {
            var assemblyName = assembly.GetName();

            if (assemblyName.Name.StartsWith(StringDecoder.GetString(19662)) ||
                assemblyName.Name.StartsWith(StringDecoder.GetString(20739)) ||
                assemblyName.Name.StartsWith(StringDecoder.GetString(21211)))
            {
                return true;
            }

            // Checking IsDebugEnabled first means the message string is only built when debug
            // logging is on.
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"[DynamicAssemblyLoader] Skip new loaded assembly: {assembly}");
            }

            return false;
        }

        private void AttachAssembly(Assembly assembly)
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"[DynamicAssemblyLoader] Registered new assembly in DynamicAssemblyLoader: {assembly}");
            }

            assemblies.Add(assembly);
        }
    }
}
