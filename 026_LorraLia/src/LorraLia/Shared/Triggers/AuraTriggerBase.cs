/*
 * Base for triggers that turn a source stream of annotated true, false or unknown values into a
 * delayed IsActive output. The source value is stored and, together with IsInverted and IsEnabled,
 * gives a candidate state. Each new candidate starts a countdown taken from the activation or
 * deactivation timeout, during which NextIsActive, the deadline, time left and progress are
 * published. Only a candidate that outlasts its countdown becomes IsActive, because a newer
 * candidate replaces the pending one. Disable handles can be nested, and timeouts are always saved
 * but loaded only when advanced settings are on.
 */
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using LorraLia.Shared.Model;
using TordaLor.Scaffolding;
using JetBrains.Annotations;

namespace LorraLia.Shared.Triggers;

[PublicAPI]
public abstract class AuraTriggerBase<TAuraProperties>
    : AuraObjectBase<TAuraProperties>,
        IAuraTrigger
    where TAuraProperties : class, IAuraTriggerProperties, new()
{
    /// <summary>
    /// Back ActivationTimeout and DeactivationTimeout; both start at zero, so by default only
    /// GetMinIsActiveDelay holds a change back.
    /// </summary>
    private readonly BehaviorSubject<TimeSpan> activationTimeoutSubject = new(0.Seconds());
    private readonly BehaviorSubject<TimeSpan> deactivationTimeoutSubject = new(0.Seconds());

    private readonly IScheduler triggerScheduler;
    /// <summary>
    /// Number of Disable handles not yet disposed; IsEnabled becomes true again only when this
    /// falls back to zero.
    /// </summary>
    private int disableCount;
    /// <summary>
    /// Last raw source value, kept apart from IsActiveState so CalculateNextIsActive can invert it;
    /// null until the source first emits.
    /// </summary>
    private bool? sourceValue;

    protected AuraTriggerBase() : this(Scheduler.Default)
    {
    }

    protected AuraTriggerBase(IScheduler triggerScheduler)
    {
        this.triggerScheduler = triggerScheduler;

        CreateTriggerEventSource()
            .ObserveOn(triggerScheduler)
            .SubscribeSafe(x =>
            {
                // Stored before IsActiveState is set, because the IsActiveState change is what
                // starts the recalculation below, and that must see the new value.
                sourceValue = x.Value;
                IsActiveState = x;
            }, Log.HandleUiException)
            .AddTo(Anchors);

        // Any change of state, inversion or enablement recomputes the candidate;
        // DistinctUntilChanged drops repeats, so an unchanged candidate does not restart its
        // countdown.
        Observable.Merge(
                this.WhenAnyProperty(x => x.IsActiveState).Select(_ => Unit.Default),
                this.WhenAnyProperty(x => x.IsInverted).Select(_ => Unit.Default),
                this.WhenAnyProperty(x => x.IsEnabled).Select(_ => Unit.Default))
            .Select(_ => CalculateNextIsActive())
            .DistinctUntilChanged()
            .Select(x =>
            {
                // True waits for ActivationTimeout, false for DeactivationTimeout and null for no
                // time; the wait is then raised to at least GetMinIsActiveDelay. Example: a 2s
                // ActivationTimeout with a 0.5s minimum gives a 2s delay, while a zero timeout
                // gives 0.5s.
                var timeout = x == true ? ActivationTimeout : x == false ? DeactivationTimeout : TimeSpan.Zero;
                var minDelay = GetMinIsActiveDelay();
                var delay = timeout > minDelay ? timeout : minDelay;
                var deadline = triggerScheduler.Now + delay;
                NextIsActive = x;
                NextIsActiveTimestamp = deadline;

                // Ticks every 100 ms to publish the countdown but emits no values itself, since
                // IgnoreElements drops them.
                var progress = Observable.Interval(TimeSpan.FromMilliseconds(100), triggerScheduler)
                    .Do(_ =>
                    {
                        var timeLeft = deadline - triggerScheduler.Now;
                        TimeLeftTillNextValue = timeLeft;
                        // Example: with a 2s delay and 1.5s left, progress is 1 - 0.75 = 0.25; a
                        // zero delay reports 1 at once instead of dividing by zero.
                        ActivationProgress = delay > TimeSpan.Zero ? Math.Clamp(1 - timeLeft / delay, 0d, 1d) : 1d;
                    })
                    .IgnoreElements()
                    .Select(_ => x);

                // Take(1) completes on the delayed candidate, which also stops the progress ticks;
                // Switch disposes this inner stream when a newer candidate arrives, so the older
                // one never reaches IsActive.
                return Observable.Return(x)
                    .Delay(delay, triggerScheduler)
                    .Merge(progress)
                    .Take(1);
            })
            .Switch()
            // Set outside Switch's gate: a notification raised from another thread holds its object's notification
            // gate while it waits for Switch's, so setting here under Switch's gate could deadlock.
            .ObserveOn(triggerScheduler)
            .SubscribeSafe(x =>
            {
                // The countdown state is cleared because the pending value is now being applied.
                NextIsActiveTimestamp = null;
                TimeLeftTillNextValue = null;
                ActivationProgress = 0;
                IsActive = x;
            }, Log.HandleUiException)
            .AddTo(Anchors);

        // The timeout subjects are disposed together with the trigger's other subscriptions.
        activationTimeoutSubject.AddTo(Anchors);
        deactivationTimeoutSubject.AddTo(Anchors);
    }

    public IScheduler TriggerScheduler => triggerScheduler;

    public DateTimeOffset? NextIsActiveTimestamp { get; private set; }

    public string Name { get; set; }

    public string Description { get; set; }

    public string NameSuffix { get; protected set; }

    public bool EnableAdvancedSettings { get; set; } = false;

    [AuraProperty]
    public bool IsInverted { get; set; }

    public bool? IsActive { get; private set; }

    public Annotated<bool?> IsActiveState { get; private set; }

    public AnnotatedBoolean IsEnabledState { get; private set; }

    public bool IsEnabled { get; private set; } = true;
    
    [AuraProperty]
    public bool IsMinimized { get; set; }

    [AuraProperty]
    public bool IsIgnored { get; set; }

    public bool? NextIsActive { get; private set; }

    public Annotated<bool?> NextIsActiveState { get; protected set; }

    [AuraProperty]
    public TimeSpan ActivationTimeout
    {
        get => activationTimeoutSubject.Value;
        set => activationTimeoutSubject.OnNext(value);
    }

    [AuraProperty]
    public TimeSpan DeactivationTimeout
    {
        get => deactivationTimeoutSubject.Value;
        set => deactivationTimeoutSubject.OnNext(value);
    }

    public TimeSpan? TimeLeftTillNextValue { get; protected set; }

    public double ActivationProgress { get; protected set; }

    /// <summary>
    /// Each call adds one to the disable count and forces IsEnabled to false, which makes the
    /// candidate false; disposing the returned handle removes one count. Example: after two calls,
    /// disposing one handle leaves a count of 1 and the trigger stays disabled; disposing the
    /// second brings the count to 0 and enables it.
    /// </summary>
    public IDisposable Disable(string reason = null)
    {
        Log.Warn($"Called {nameof(AuraTriggerBase<TAuraProperties>)} disable ({reason ?? string.Empty})");
        Interlocked.Increment(ref disableCount);
        IsEnabled = false;
        return Disposable.Create(() => IsEnabled = Interlocked.Decrement(ref disableCount) <= 0);
    }

    /// <summary>
    /// Derived triggers override this to set a floor under every delay; zero lets a change apply as
    /// soon as its timeout allows.
    /// </summary>
    protected virtual TimeSpan GetMinIsActiveDelay() => TimeSpan.Zero;

    protected override void VisitLoad(TAuraProperties source)
    {
        IsInverted = source.IsInverted;
        IsIgnored = source.IsIgnored;
        // Without EnableAdvancedSettings the stored timeouts are ignored and reset to zero, while
        // VisitSave still writes the current values.
        activationTimeoutSubject.OnNext(EnableAdvancedSettings ? source.ActivationTimeout : TimeSpan.Zero);
        deactivationTimeoutSubject.OnNext(EnableAdvancedSettings ? source.DeactivationTimeout : TimeSpan.Zero);

        base.VisitLoad(source);
    }

    protected override void VisitSave(TAuraProperties target)
    {
        // The base fields are written first, then this class's settings.
        base.VisitSave(target);

        target.IsMinimized = IsMinimized;
        target.IsInverted = IsInverted;
        target.IsIgnored = IsIgnored;
        target.ActivationTimeout = ActivationTimeout;
        target.DeactivationTimeout = DeactivationTimeout;
    }

    protected override void FormatToString(ToStringBuilder builder)
    {
        base.FormatToString(builder);
        {
            builder.Add("Value", IsActive);
            // Name is shown only when there is no NameSuffix.
            if (string.IsNullOrEmpty(NameSuffix))
            {
                builder.TryAdd(nameof(Name), Name);
            }

            if (IsInverted)
            {
                builder.Add("IsInverted", IsInverted);
            }
            
            if (!IsEnabled)
            {
                builder.Add("IsEnabled", IsEnabled);
                builder.Add("IsEnabledState", IsEnabledState);
            }

            builder.TryAdd("NextIsActive", NextIsActive);
            builder.TryAdd("NextIsActiveTimestamp", NextIsActiveTimestamp);
            builder.TryAdd("NextIsActiveState", NextIsActiveState);
            builder.TryAdd("ActivationTimeout", ActivationTimeout);
            builder.TryAdd("DeactivationTimeout", DeactivationTimeout);
            builder.TryAdd(nameof(IsMinimized), IsMinimized);
            builder.TryAdd(nameof(IsIgnored), IsIgnored);
            builder.Add("State", IsActiveState);

            // Time left is shown only while a change is pending and the trigger is not active.
            if (IsActive != true)
            {
                if (TimeLeftTillNextValue != null)
                {
                    builder.TryAdd("TimeLeft", TimeLeftTillNextValue);
                }
            }

            // Progress is shown only in the middle of a countdown, strictly between 0 and 1.
            if (ActivationProgress is < 1 and > 0)
            {
                builder.Add(nameof(ActivationProgress), ActivationProgress);
            }
            
        }
    }

    protected abstract IObservable<Annotated<bool?>> CreateTriggerEventSource();

    /// <summary>
    /// A disabled trigger yields false whatever its source; otherwise the result is the source
    /// value, negated when inverted. A null source stays null, since negating a nullable bool keeps
    /// null.
    /// </summary>
    private bool? CalculateNextIsActive()
    {
        if (!IsEnabled)
        {
            return false;
        }

        return IsInverted ? !sourceValue : sourceValue;
    }
}
