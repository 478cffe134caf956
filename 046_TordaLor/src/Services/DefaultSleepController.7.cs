/*
 * Holds one process-wide ISleepProvider, starting with a DefaultSleepProvider, and lets callers
 * swap it at runtime. Callers reach it through the lazily created Instance.
 */
using System;
using TordaLor.Logging;
using TordaLor.Scaffolding;


#nullable disable
namespace TordaLor.Services;

internal sealed class DefaultSleepController : ISleepController
{
  private static readonly IFluentLog Log = typeof (DefaultSleepController).PrepareLogger();
  /// <summary>
  /// With the default Lazy mode the instance is built once, on first access to Instance, even when
  /// several threads ask at the same time.
  /// </summary>
  private static readonly Lazy<DefaultSleepController> InstanceSupplier = new Lazy<DefaultSleepController>(() => new DefaultSleepController());
  private ISleepProvider provider;

  private DefaultSleepController() => this.Provider = new DefaultSleepProvider();

  public static DefaultSleepController Instance => InstanceSupplier.Value;

  public ISleepProvider Provider
  {
    get => this.provider;
    private set => this.provider = value;
  }

  public void SetProvider(ISleepProvider newProvider)
  {
    // Null is rejected before anything is logged or assigned. The constructor sets a default, so
    // Provider is never left null; the log line records the old and the new provider before the
    // swap.
    if (newProvider == null)
      throw new ArgumentNullException(StringLookup.GetString(35989));
    Log.Info($"{StringLookup.GetString(35957)}{this.Provider}{StringLookup.GetString(46931)}{newProvider}");
    this.Provider = newProvider;
  }
}
