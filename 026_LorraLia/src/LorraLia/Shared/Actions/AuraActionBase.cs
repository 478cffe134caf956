/*
 * Base for a runnable action that keeps its editable settings in a properties object. Derived
 * types supply ExecuteInternal, and ExecuteAsync wraps it in two ways. It keeps each run's
 * cancellation source in a serial slot, so a new run or Cancel() stops the previous one. It also
 * sets an IsBusy flag that a run counter guards. Execute is the blocking form of the same path.
 * VisitLoad and VisitSave copy the minimized, ignored, name and description fields between the
 * action and its properties.
 */
using System.Reactive.Disposables;
using System.Threading;
using System.Threading.Tasks;
using LorraLia.Shared.Model;
using TordaLor.Scaffolding;

namespace LorraLia.Shared.Actions;

public abstract class AuraActionBase<TAuraProperties> : AuraObjectBase<TAuraProperties>, IAuraAction
    where TAuraProperties : class, IAuraActionProperties, new()
{
    private readonly SerialDisposable cancellationSubscription = new SerialDisposable();
    private bool isBusy;
    /// <summary>
    /// Counts started runs, and a run clears IsBusy only if no newer run began. Example: run 1
    /// takes 1 and run 2 takes 2. When run 1 ends, 1 != 2, so IsBusy stays true until run 2 ends.
    /// </summary>
    private int runVersion;

    protected AuraActionBase()
    {
        RaisePropertiesWithBindings = true;
    }
    
    [AuraProperty]
    public bool IsMinimized { get; set; }
    
    [AuraProperty]
    public bool IsIgnored { get; set; }
    
    public bool IsBusy => isBusy;
    public bool SupportsCancellation { get; protected init; }

    public string Name { get; set; }
    
    public string Description { get; set; }

    public string NameSuffix { get; protected set; } = string.Empty;

    public void Cancel()
    {
        // Clearing the slot disposes the current run's cancellation, which cancels its token. With
        // no run in progress, nothing happens.
        cancellationSubscription.Disposable = null;
    }

    public void Execute(CancellationToken parentToken = default)
    {
        // Runs on the thread pool, so ExecuteAsync's continuations do not wait on this blocked
        // caller's context. GetResult rethrows the original exception.
        Task.Run(() => ExecuteAsync(parentToken)).GetAwaiter().GetResult();
    }

    public async Task ExecuteAsync(CancellationToken parentToken)
    {
        // The token is linked, so either the parent token or Cancel() stops this run. Replacing
        // the entry below cancels any earlier run still in progress and disposes its linked source,
        // so registrations on the parent token do not pile up.
        var tokenSource = CancellationTokenSource.CreateLinkedTokenSource(parentToken);
        var cancellation = new CancellationDisposable(tokenSource);
        cancellationSubscription.Disposable = new CompositeDisposable(cancellation, tokenSource);
        var currentRun = Interlocked.Increment(ref runVersion);
        SetIsBusy(true);
        try
        {
            await ExecuteInternal(cancellation.Token);
        }
        finally
        {
            // IsBusy is cleared by the latest run even when ExecuteInternal throws or is cancelled.
            if (currentRun == Volatile.Read(ref runVersion))
            {
                SetIsBusy(false);
            }
        }
    }

    protected abstract Task ExecuteInternal(CancellationToken cancellationToken);

    protected override void VisitLoad(TAuraProperties source)
    {
        IsMinimized = source.IsMinimized;
        IsIgnored = source.IsIgnored;
        Name = source.Name;
        Description = source.Description;
    }

    protected override void VisitSave(TAuraProperties target)
    {
        target.IsMinimized = IsMinimized;
        target.IsIgnored = IsIgnored;
        target.Name = Name;
        target.Description = Description;
    }

    protected override void FormatToString(ToStringBuilder builder)
    {
        base.FormatToString(builder);
        builder.AppendParameter(nameof(Name), Name);
    }

    private void SetIsBusy(bool value)
    {
        RaiseAndSetIfChanged(ref isBusy, value, nameof(IsBusy));
    }
}
