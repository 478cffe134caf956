/*
 * Keeps a reactive list of the assemblies in the current AppDomain, leaving out those whose name
 * starts with "System." or "Microsoft.". Assemblies already loaded go in first, then each one the
 * AssemblyLoad event reports afterwards. The subscription is tied to Anchors, so disposing the
 * tracker stops further additions.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Reactive.Linq;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Services;

internal sealed class AssemblyTracker : DisposableReactiveObjectWithLogger, IAssemblyTracker
{
    private readonly ReactiveList<Assembly> ReactiveList = new ReactiveList<Assembly>();
    
    public AssemblyTracker()
    {
        var domain = AppDomain.CurrentDomain;
        Log.AddSuffix($"AppDomain: {domain.FriendlyName}");
        
        Log.Info($"Tracking app domain events from AppDomain: {(new { domain, domain.Id, domain.BaseDirectory, domain.IsFullyTrusted, domain.MonitoringTotalAllocatedMemorySize, domain.MonitoringTotalProcessorTime })}");
        
        // Defer puts off GetAssemblies until subscription, so the snapshot reflects the moment the
        // pipeline starts rather than when this observable was built.
        var alreadyLoaded = Observable.Defer(
            () => domain.GetAssemblies().ToObservable()
        );
        var assemblyLoaded = Observable
            .FromEventPattern<AssemblyLoadEventHandler, AssemblyLoadEventArgs>(h => domain.AssemblyLoad += h,
                                                                               h => domain.AssemblyLoad -= h)
            .Select(x => x.EventArgs.LoadedAssembly);
        
        // Concat subscribes to the load event only after the snapshot sequence completes, so
        // snapshot entries always come before event entries in the list.
        alreadyLoaded.Concat(assemblyLoaded)
                    .Where(i => 
                           {
                               var assemblyName = i.GetName();
                               // The prefixes include the dot, so an assembly named exactly
                               // "System" is still tracked.
                               if (assemblyName.Name.StartsWith("System.") ||
                                   assemblyName.Name.StartsWith("Microsoft."))
                               {
                                   if (Log.IsDebugEnabled)
                                   {
                                       Log.Debug($"Skipping system assembly from tracker: {i}");
                                   }
                                   return false;
                               }

                               return true;
                           })
                    .Subscribe(item =>
                    {
                        if (Log.IsDebugEnabled)
                        {
                            Log.Debug($"Detected assembly load: {item}");
                        }
                        ReactiveList.Add(item);
                    })
                    .AddTo(Anchors);
    }

    public IReadOnlyReactiveList<Assembly> Assemblies => ReactiveList;
}
