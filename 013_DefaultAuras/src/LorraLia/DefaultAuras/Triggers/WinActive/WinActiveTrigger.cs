using System.Reactive.Concurrency;
using LorraLia.Shared.Model;
using LorraLia.Shared.Triggers;
using ReactiveUI;

namespace LorraLia.DefaultAuras.Triggers.WinActive;

/// <summary>
/// Trigger that is active while the foreground window is one of the windows that Test takes (title matching
/// WindowMatchParams, process matching CommandLine); the foreground window is read every PollPeriod.
/// </summary>
public sealed class WinActiveTrigger : LegacyAuraTriggerBase<WinActiveTriggerProperties>, IWinActiveTrigger
{
    private static readonly TimeSpan PollPeriod = TimeSpan.FromMilliseconds(250);

    public WinActiveTrigger(IWindowSelector windowSelector, [Dependency(WellKnownSchedulers.Background)] IScheduler scheduler)
    {
        windowSelector.AddTo(Anchors);

        this.WhenAnyValue(x => x.CommandLine, x => x.TargetWindow, (process, windowMatch) => new ProcessFilter(process) { WindowMatchParams = windowMatch })
            .Subscribe(x => Test = x)
            .AddTo(Anchors);

        this.WhenAnyValue(x => x.Test)
            .Subscribe(x =>
            {
                windowSelector.WindowFilter = x.IsMatch;
                windowSelector.TargetWindow = x.WindowMatchParams;
            })
            .AddTo(Anchors);

        Observable.Timer(TimeSpan.Zero, PollPeriod, scheduler)
            .Select(_ => windowSelector.GetForegroundWindow())
            .CombineLatest(windowSelector.WhenAnyValue(x => x.MatchingWindowList), (foreground, matches) => foreground != null && matches.Any(x => x.Handle == foreground.Handle) ? foreground : null)
            .DistinctUntilChanged()
            .SubscribeSafe(x =>
            {
                ActiveWindow = x;
                OnTrigger(x != null);
            }, ErrorHandler)
            .AddTo(Anchors);
    }

    [AuraProperty]
    public WindowMatchExpression TargetWindow { get; set; } = new();

    /// <summary>
    /// The title match as the view edits it; the same value as TargetWindow.
    /// </summary>
    public WindowMatchExpression WindowMatchParams
    {
        get => TargetWindow;
        set => TargetWindow = value;
    }

    [AuraProperty]
    public string CommandLine { get; set; }

    public ProcessFilter Test { get; set; }

    public IWindowHandle ActiveWindow { get; private set; }

    public Action<Exception> ErrorHandler => Log.HandleUiException;

    protected override void VisitLoad(WinActiveTriggerProperties source)
    {
        base.VisitLoad(source);
        TargetWindow = source.WindowMatchParams;
        CommandLine = source.CommandLine;
    }

    protected override void VisitSave(WinActiveTriggerProperties target)
    {
        base.VisitSave(target);
        target.WindowMatchParams = TargetWindow;
        target.CommandLine = CommandLine;
    }
}
