using System.Drawing;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using DynamicData;
using DynamicData.Binding;
using System.Threading;
using LorraLia.Shared.Actions;
using LorraLia.Shared.Model;
using LorraLia.Shared.Overlays;
using LorraLia.Shared.Services;
using LorraLia.Shared.Triggers;
using LorraLia.UI.Core.Models;
using TordaLor.Logging;
using TordaLor.Modularity;
using TordaLor.Native;
using TordaLor.Scaffolding;

namespace LorraLia.Shared.Items;

/// <summary>
/// An aura of the tree and its own runtime model (Model is the aura itself, the context of its triggers, actions
/// and overlays). Its triggers, actions and overlays are built from their saved metadata through the entity factory.
/// It is active while it is loaded, enabled and its triggers are active; the state is held while the aura or the
/// shared services are paused and evaluated again when they resume. Becoming active runs the on-enter actions,
/// then the while-active actions over and over until the aura is no longer active; leaving the active state stops
/// the while-active actions and runs the on-exit actions. Its overlays are built whatever its state (the overlay
/// windows show them only while it is active). Turning active or inactive and failing actions go to the event log.
/// </summary>
public sealed class EyeAura : EyeItemBase<OverlayAuraProperties>, IAura, IEyeAuraModel
{
    private static readonly TimeSpan WhileActivePeriod = TimeSpan.FromMilliseconds(100);

    private readonly ComplexAuraTrigger triggers;
    private readonly ComplexAuraOverlay overlays = new();
    private readonly ComplexAuraAction onEnterActions;
    private readonly ComplexAuraAction whileActiveActions;
    private readonly ComplexAuraAction onExitActions;
    private readonly SerialDisposable whileActiveCancellation = new();
    private int pauseCount;
    private PoeConfigMetadata<IAuraProperties>[] unknownOverlays = Array.Empty<PoeConfigMetadata<IAuraProperties>>();
    private PoeConfigMetadata<IAuraProperties>[] unknownTriggers = Array.Empty<PoeConfigMetadata<IAuraProperties>>();
    private PoeConfigMetadata<IAuraProperties>[] unknownOnEnter = Array.Empty<PoeConfigMetadata<IAuraProperties>>();
    private PoeConfigMetadata<IAuraProperties>[] unknownWhileActive = Array.Empty<PoeConfigMetadata<IAuraProperties>>();
    private PoeConfigMetadata<IAuraProperties>[] unknownOnExit = Array.Empty<PoeConfigMetadata<IAuraProperties>>();

    public EyeAura(IEyeSharedServices sharedServices, IEyeEntityFactory entityFactory) : base(sharedServices, entityFactory)
    {
        triggers = new ComplexAuraTrigger { Context = this }.AddTo(Anchors);
        overlays.Context = this;
        overlays.AddTo(Anchors);
        onEnterActions = new ComplexAuraAction { Context = this }.AddTo(Anchors);
        whileActiveActions = new ComplexAuraAction { Context = this }.AddTo(Anchors);
        onExitActions = new ComplexAuraAction { Context = this }.AddTo(Anchors);
        whileActiveCancellation.AddTo(Anchors);
        RaisePropertiesWhen(Observable.Merge(
            triggers.PropertiesChanges,
            onEnterActions.PropertiesChanges,
            whileActiveActions.PropertiesChanges,
            onExitActions.PropertiesChanges));
        RaisePropertiesWhen(Observable.Merge(
            triggers.Connect().MergeMany(x => x.PropertiesChanges),
            OnEnterActions.Connect().MergeMany(x => x.PropertiesChanges),
            WhileActiveActions.Connect().MergeMany(x => x.PropertiesChanges),
            OnExitActions.Connect().MergeMany(x => x.PropertiesChanges),
            overlays.Connect().MergeMany(x => x.PropertiesChanges)));

        Models = Observable.Merge(
                triggers.Connect().Transform(x => (IAuraObject) x),
                OnEnterActions.Connect().Transform(x => (IAuraObject) x),
                WhileActiveActions.Connect().Transform(x => (IAuraObject) x),
                OnExitActions.Connect().Transform(x => (IAuraObject) x),
                overlays.Connect().Transform(x => (IAuraObject) x))
            .Filter(x => x.Id != null)
            .AddKey(x => x.Id)
            .AsObservableCache()
            .AddTo(Anchors);

        var isPaused = this.Observe(x => x.IsPaused)
            .CombineLatest(sharedServices.Observe(x => x.IsPaused), (auraIsPaused, servicesArePaused) => auraIsPaused || servicesArePaused);
        this.Observe(x => x.IsLoaded)
            .CombineLatest(this.Observe(x => x.IsEnabled), triggers.Observe(x => x.IsActive),
                (isLoaded, isEnabled, triggersAreActive) => isLoaded && isEnabled ? triggersAreActive : false)
            .CombineLatest(isPaused, (isActive, paused) => new { isActive, paused })
            .Where(x => !x.paused)
            .Select(x => x.isActive)
            .DistinctUntilChanged()
            .SubscribeSafe(HandleIsActive, Log.HandleUiException)
            .AddTo(Anchors);
    }

    public IEyeAuraModel Model => this;

    public IComplexAuraTrigger Triggers => triggers;

    public IComplexAuraOverlay Overlays => overlays;

    public IComplexAuraAction OnEnterActions => onEnterActions;

    public IComplexAuraAction WhileActiveActions => whileActiveActions;

    public IComplexAuraAction OnExitActions => onExitActions;

    public bool? IsActive { get; private set; }

    public bool IsReady => IsInitialized;

    public bool IsInitialized { get; private set; }

    [AuraProperty]
    public bool IsLoaded { get; set; }

    [AuraProperty]
    public bool IsArchived { get; set; }

    public bool IsPaused { get; private set; }

    public Rectangle? BoundsWindow { get; private set; }

    public IWindowHandle ActiveWindow { get; private set; }

    /// <summary>
    /// The triggers, actions and overlays of the aura keyed by id (those that have one).
    /// </summary>
    internal IObservableCache<IAuraObject, string> Models { get; }

    public IDisposable Pause()
    {
        IsPaused = Interlocked.Increment(ref pauseCount) > 0;
        return Disposable.Create(() => IsPaused = Interlocked.Decrement(ref pauseCount) > 0);
    }

    public Task Disable()
    {
        IsLoaded = false;
        return Task.CompletedTask;
    }

    protected override void VisitLoad(OverlayAuraProperties source)
    {
        // The state is held until every trigger, action and overlay is in place.
        using var pause = Pause();
        base.VisitLoad(source);
        IsLoaded = source.IsLoaded;
        IsArchived = source.IsArchived;
        triggers.ConditionType = source.TriggersConditionType;
        unknownTriggers = Load(triggers, source.TriggerProperties);
        unknownOnEnter = Load(OnEnterActions, source.OnEnterActionProperties);
        unknownWhileActive = Load(WhileActiveActions, source.WhileActiveActionProperties);
        unknownOnExit = Load(OnExitActions, source.OnExitActionProperties);
        unknownOverlays = Load(overlays, source.CoresProperties);
        IsInitialized = true;
    }

    protected override void VisitSave(OverlayAuraProperties target)
    {
        base.VisitSave(target);
        target.IsLoaded = IsLoaded;
        target.IsArchived = IsArchived;
        target.TriggersConditionType = triggers.ConditionType;
        target.TriggerProperties = Save(triggers.Items, unknownTriggers);
        target.OnEnterActionProperties = Save(OnEnterActions.Items, unknownOnEnter);
        target.WhileActiveActionProperties = Save(WhileActiveActions.Items, unknownWhileActive);
        target.OnExitActionProperties = Save(OnExitActions.Items, unknownOnExit);
        target.CoresProperties = Save(overlays.Items, unknownOverlays);
    }

    private void HandleIsActive(bool? isActive)
    {
        var wasActive = IsActive == true;
        IsActive = isActive;
        if (isActive == true && !wasActive)
        {
            Log.Debug(() => "Aura is activated");
            LogEvent($"Aura {Name} is activated");
            var cancellation = new CancellationDisposable();
            whileActiveCancellation.Disposable = cancellation;
            Run(async token =>
            {
                await onEnterActions.ExecuteAsync(token);
                while (WhileActiveActions.Count > 0 && !token.IsCancellationRequested)
                {
                    await whileActiveActions.ExecuteAsync(token);
                    await Task.Delay(WhileActivePeriod, token);
                }
            }, cancellation.Token);
        }
        else if (isActive != true && wasActive)
        {
            Log.Debug(() => "Aura is deactivated");
            LogEvent($"Aura {Name} is deactivated");
            whileActiveCancellation.Disposable = null;
            Run(token => onExitActions.ExecuteAsync(token), CancellationToken.None);
        }
    }

    private void LogEvent(string text, Exception error = null)
    {
        EyeSharedServices.EventLoggingService.LogMessage(new AuraEvent(text)
        {
            Text = text, Error = error, Loglevel = error == null ? FluentLogLevel.Info : FluentLogLevel.Error, Context = this, Category = AuraEventCategory.Aura
        });
    }

    private void Run(Func<CancellationToken, Task> actions, CancellationToken token)
    {
        Task.Run(() => actions(token), token).ContinueWith(
            x =>
            {
                Log.Warn($"Actions of {this} failed", x.Exception);
                LogEvent($"Actions of aura {Name} failed: {x.Exception?.GetBaseException().Message}", x.Exception);
            },
            TaskContinuationOptions.OnlyOnFaulted);
    }
}
