/*
 * Runs a cancellable action: Execute calls the subclass's ExecuteInternal inside a lock with a
 * fresh cancellation source, records failures in Error, and reports IsBusy while that source
 * exists. Cancel and disposal both trip that source, and a caller's parent token is linked in, so
 * either side can stop the work.
 */
using System;
using System.Reactive.Disposables;
using System.Threading;
using PropertyBinder;
using TordaLor.Scaffolding;
using TordaLor.Services;

namespace LorraLia.Shared;

public abstract class AuraActionBase<TAuraProperties> : AuraModelBase<TAuraProperties>, IAuraAction
    where TAuraProperties : class, IAuraProperties, new()
{
    private static readonly Binder<AuraActionBase<TAuraProperties>> Binder = new();
    
    private readonly NamedLock namedLock = new NamedLock($"[AuraActionBase:{typeof(TAuraProperties)}]");

    private string error;
    private bool isBusy;
    private CancellationTokenSource cancellationTokenSource;

    static AuraActionBase()
    {
        // Keeps IsBusy equal to whether a source is set, so Execute assigning or clearing the
        // property turns it on or off.
        Binder.Bind(x => x.CancellationTokenSource != null).To(x => x.IsBusy);
    }

    protected AuraActionBase()
    {
        if (IsUiThread)
        {
            Log.Warn("Aura model should usually be created from UI thread");
        }

        // Registered on Anchors so that disposing the model cancels any running action.
        Disposable.Create(DisposeObject).AddTo(Anchors);
        Binder.Attach(this).AddTo(Anchors);
    }

    public string Error
    {
        get => error;
        private set => RaiseAndSetIfChanged(ref error, value);
    }

    public abstract string ActionName { get; }

    public bool IsBusy
    {
        get => isBusy;
        private set => RaiseAndSetIfChanged(ref isBusy, value);
    }

    private CancellationTokenSource CancellationTokenSource
    {
        get => cancellationTokenSource;
        set => RaiseAndSetIfChanged(ref cancellationTokenSource, value);
    }

    public abstract string ActionDescription { get; }

    public void Cancel()
    {
        // Read once into a local so that the checks and the Cancel call all act on the same
        // source, even if Execute clears the property meanwhile.
        var activeTokenSource = CancellationTokenSource;
        if (activeTokenSource == null)
        {
            Log.Debug("No actions active, nothing to cancel");
            return;
        }

        if (activeTokenSource.IsCancellationRequested)
        {
            Log.Debug("Already cancelled");
            return;
        }

        {
            Log.Info("Cancelling actions");
            activeTokenSource.Cancel();
            Log.Info("Cancelled all pending actions");    
        }
    }

    public void Execute()
    {
        Execute(CancellationToken.None);
    }

    public void Execute(CancellationToken parentToken)
    {
        Log.Debug("Before executing action - entering critical section...");
        using var entry = namedLock.Enter();
        // Cleared first so Error reflects only the latest run; a cancelled run leaves it null.
        Error = null;
        if (parentToken.IsCancellationRequested)
        {
            Log.Debug("Parent cancellation token is already cancelled");
            return;
        }

        Log.Debug("Preparing child cancellation token");

        // Assigning the property also sets IsBusy through the binding.
        var cancellationTokenSource = CancellationTokenSource = new();
        try
        {
            EnsureNotDisposed();

            // With no parent token, the own source is used directly. Otherwise a linked source
            // fires on either Cancel or the parent token, and it is disposed when the method ends.
            using var linkedTokenSource = Equals(parentToken, CancellationToken.None)
                ? null
                : CancellationTokenSource.CreateLinkedTokenSource(cancellationTokenSource.Token, parentToken);
            var childTokenSource = linkedTokenSource ?? cancellationTokenSource;

            // Stops here if Cancel landed between creating the source and starting the work.
            childTokenSource.Token.ThrowIfCancellationRequested();
            Log.Info("Executing action");
            ExecuteInternal(childTokenSource.Token);
            Log.Info("Executed action");
        }
        catch (OperationCanceledException ex)
        {
            // Cancellation is treated as a normal outcome, not an error.
            Log.Debug(() => $"Execution was cancelled, exception: {ex.Message}");
        }
        catch (Exception ex)
        {
            Log.Warn("Encountered error during execution", ex);
            Error = ex.ToString();
        }
        finally
        {
            Log.Debug("After executing action - leaving critical section...");
            // Runs on every exit after the source was set, so IsBusy returns to false and a later
            // Cancel finds nothing to cancel.
            CancellationTokenSource = null;
        }
    }

    protected abstract void ExecuteInternal(CancellationToken cancellationToken);

    public override string ToString()
    {
        return $"{ActionName} (ID: {Id})";
    }

    private void DisposeObject()
    {
        // Nothing is running, so there is no source to cancel.
        if (!IsBusy)
        {
            return;
        }

        Log.Info("Disposed - all running actions are about to be cancelled");
        Cancel();
    }
}
