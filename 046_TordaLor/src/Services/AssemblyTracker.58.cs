/*
 * Collects the current AppDomain's assemblies whose names start with System or TordaLor into a
 * reactive list. It covers assemblies already loaded and those loaded later. One stream replays
 * the loaded set and then follows AssemblyLoad events. A filter logs and drops other names, and
 * the subscriber appends the rest. The subscription is tied to Anchors, so disposing the tracker
 * stops tracking.
 */
using System;
using System.Linq;
using System.Reactive.Linq;
using System.Reflection;
using TordaLor.Logging;
using TordaLor.Prism;
using TordaLor.Scaffolding;

namespace TordaLor.Services
{
    internal sealed class AssemblyTracker : DisposableReactiveObjectWithLogger, IAssemblyTracker {
        private readonly ReactiveList<Assembly> assemblies = new ReactiveList<Assembly>();

        public AssemblyTracker()
        {
            var domain = AppDomain.CurrentDomain;
            Log.AddSuffix($"Domain: {domain.FriendlyName}");
                
            Log.Info($"TraceSource for application {new { domain, domain.Id, domain.BaseDirectory, domain.IsFullyTrusted, domain.MonitoringTotalAllocatedMemorySize, domain.MonitoringTotalProcessorTime}}");
                
            // Defer reads GetAssemblies when the stream is subscribed to, not when the observable
            // is built.
            var existingAssemblies = Observable.Defer(() => domain.GetAssemblies().ToObservable());
            var newAssemblies = Observable
                .FromEventPattern<AssemblyLoadEventHandler, AssemblyLoadEventArgs>(
                    h => domain.AssemblyLoad += h,
                    h => domain.AssemblyLoad -= h)
                .Select(x => x.EventArgs.LoadedAssembly);

            // Concat attaches the AssemblyLoad handler only after the sequence of existing
            // assemblies completes.
            existingAssemblies.Concat(newAssemblies)
                .Where(x =>
                {
                    var assemblyName = x.GetName();
                    // Only names starting with System or TordaLor are kept; the match is a prefix
                    // check, so any name with those prefixes passes.
                    var isValid = assemblyName.Name.StartsWith("System") || assemblyName.Name.StartsWith("TordaLor");
                    if (!isValid)
                    {
                        // Checking IsDebugEnabled first skips building the message string when
                        // debug output is off.
                        if (Log.IsDebugEnabled)
                        {
                            Log.Debug($"Ignoring assembly: {x}");
                        }
                    }
                    return isValid;
                })
                .Subscribe(x =>
                {
                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug($"Discovered assembly: {x}");
                    }
                    // For later loads this runs on whichever thread raised AssemblyLoad.
                    assemblies.Add(x);
                })
                .AddTo(Anchors);
        }
            
        public IReadOnlyReactiveList<Assembly> Assemblies => assemblies;
    }
}
