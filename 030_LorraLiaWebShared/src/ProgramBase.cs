/*
 * Base class for a program's entry point. Subclasses share a Unity container and a
 * CompositeDisposable of anchors, and Run logs a start message, then returns the task from the
 * subclass's RunInternal.
 */
using System.Reactive.Disposables;
using System.Threading.Tasks;
using TordaLor.Logging;
using TordaLor.Scaffolding;
using Unity;

namespace LorraLia.Web.Shared;

public abstract class ProgramBase
{
    protected static readonly IFluentLog Log = typeof(ProgramBase).PrepareLogger();

    protected Unity.IUnityContainer Container { get; } = new UnityContainer();

    protected CompositeDisposable Anchors { get; } = new();

    public Task Run()
    {
        Log.Debug("Starting LorraLia");

        return RunInternal();
    }

    protected abstract Task RunInternal();
}
