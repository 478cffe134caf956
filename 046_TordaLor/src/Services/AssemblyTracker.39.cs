/*
 * Keeps a reactive list of the current domain's assemblies, leaving out any whose simple name
 * starts with Microsoft or System. The constructor logs domain details, then runs the
 * already-loaded assemblies, followed by each one loaded later, through one filter and appends the
 * rest to the list that Assemblies exposes.
 */
using System.Reflection;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Services;

internal sealed class AssemblyTracker : DisposableReactiveObjectWithLogger, IAssemblyTracker
{
    private readonly ReactiveList<Assembly> assemblies = new();

    public AssemblyTracker()
    {
        var appDomain = AppDomain.CurrentDomain;
        Log.AddSuffix("Domain: " + appDomain.FriendlyName);
        Log.Info($"Current domain: {new { appDomain, appDomain.Id, appDomain.BaseDirectory, appDomain.IsFullyTrusted, appDomain.MonitoringTotalAllocatedMemorySize, appDomain.MonitoringTotalProcessorTime } }");
        // Defer takes the GetAssemblies snapshot only when the pipeline is subscribed, not when
        // the observable is built.
        var observable = Observable.Defer(() => appDomain.GetAssemblies().ToObservable());
        var assemblyLoaded = Observable.FromEventPattern<AssemblyLoadEventHandler, AssemblyLoadEventArgs>(x => appDomain.AssemblyLoad += x, x => appDomain.AssemblyLoad -= x)
                                       .Select(x => x.EventArgs.LoadedAssembly);

        // Concat attaches the AssemblyLoad handler only after the snapshot sequence completes. The
        // event stream never completes, so the subscription lasts until it is disposed through
        // Anchors.
        observable.Concat(assemblyLoaded)
                  .Where(x =>
                  {
                      var assemblyName = x.GetName();
                      // For example, System.Linq and Microsoft.CSharp are dropped and
                      // TordaLor.Core passes.
                      if (!assemblyName.Name.StartsWith("Microsoft") && !assemblyName.Name.StartsWith("System"))
                      {
                          return true;
                      }

                      if (Log.IsDebugEnabled)
                      {
                          Log.Debug($"Ignored well-known assembly: {x}");
                      }

                      return false;
                  })
                  .Subscribe(x =>
                  {
                      if (Log.IsDebugEnabled)
                      {
                          Log.Debug($"Loaded assembly: {x}");
                      }

                      assemblies.Add(x);
                  })
                  .AddTo(Anchors);
    }

    public IReadOnlyReactiveList<Assembly> Assemblies => assemblies;
}
