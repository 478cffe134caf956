/*
 * Tracks whether any configured hotkey gesture is currently engaged and exposes the result as
 * IsActive. Gestures live in a SourceCache keyed by themselves, and changes to the single Hotkey
 * property update that cache. Whenever the cache or IsEnabled changes, the class either subscribes
 * to keyboard, mouse and wheel streams from the injected source, or emits a null event that clears
 * IsActive. Each captured event is matched against the cache according to HotkeyMode and
 * IgnoreModifiers. All subscriptions are registered in Anchors.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using DynamicData;
using JetBrains.Annotations;
using TordaLor.Logging;
using TordaLor.Native;
using TordaLor.Scaffolding;
using PropertyBinder;
using ReactiveUI;
using Unity;
using WindowsHook;

namespace TordaLor.UI;

internal sealed partial class HotkeyTracker : DisposableReactiveObject, IHotkeyTracker
{
    private static readonly Binder<HotkeyTracker> PropertyBinder = new();

    private readonly IClock clock;
    private readonly SourceCache<HotkeyGesture, HotkeyGesture> hotkeys;
    private readonly ISet<HotkeyGesture> pressedKeys;
    private readonly IScheduler scheduler;
    private HotkeyMode hotkeyMode;
    private bool ignoreModifiers;

    static HotkeyTracker()
    {
        // Declares that CanSuppressHotkey is copied into SuppressKey. The binding only takes
        // effect for an instance once Attach runs at the end of the constructor.
        PropertyBinder.Bind(x => x.CanSuppressHotkey).To((x, val) => x.SuppressKey = val);
    }

    public HotkeyTracker(
        IKeyboardEventsSource keyboardSource,
        [Dependency(WellKnownHotkeySchedulers.UI)]
        IScheduler scheduler,
        IClock clock)
    {
        Log = typeof(HotkeyTracker).PrepareLogger();

        this.scheduler = scheduler;
        this.clock = clock;
        // The gesture is its own key, so adding an equal gesture replaces the existing entry
        // instead of duplicating it.
        hotkeys = new SourceCache<HotkeyGesture, HotkeyGesture>(item => item);
        pressedKeys = new HashSet<HotkeyGesture>();

        // Mirrors the cache into a read-only observable collection, which is then published as
        // Hotkeys.
        hotkeys
            .Connect()
            .Bind(out var hotkeysCollection)
            .Subscribe()
            .AddTo(Anchors);
        Hotkeys = hotkeysCollection;

        // WithPrevious pairs the old and new Hotkey values. On the first emission the previous
        // value is null, so only Add is called. Setting Hotkey to null only calls Remove for the
        // old gesture.
        this.WhenAnyValue(x => x.Hotkey)
            .WithPrevious()
            .Subscribe(x =>
            {
                var (previous, current) = x;
                if (previous != null)
                {
                    Remove(new[] { previous });
                }

                if (current != null)
                {
                    Add(new[] { current });
                }
            })
            .AddTo(Anchors);

        // Diagnostic only. DistinctUntilChanged on the joined text skips cache updates that leave
        // the gesture list unchanged. CombineLatest logs nothing until HotkeyMode has also
        // produced a value.
        hotkeys
            .Connect()
            .Select(_ => hotkeys.Items.Select(x => x.ToString()).JoinStrings(";"))
            .DistinctUntilChanged()
            .CombineLatest(this.WhenAnyValue(x => x.HotkeyMode), (hotkeysText, mode) => new { HotkeysText = hotkeysText, HotkeyMode = mode })
            .Subscribe(x => Log.Debug(() => $"Setting up listener for hotkeys: {x.HotkeysText} ({x.HotkeyMode})"))
            .AddTo(Anchors);

        // This is the main pipeline. The source is reduced to one flag that is true only when the
        // cache is non-empty and IsEnabled is true. Switch drops the previous inner stream
        // whenever that flag flips, so the event sources are attached only while tracking is
        // possible.
        hotkeys
            .Connect()
            .CombineLatest(this.WhenAnyValue(x => x.IsEnabled), (_, isEnabled) => new { Hotkeys = hotkeys.Items.ToArray(), IsEnabled = isEnabled })
            .Select(x => x.Hotkeys.Length != 0 && x.IsEnabled)
            .DistinctUntilChanged()
            .Select(x => x ? GetHotkey(keyboardSource) : Observable.Return<HotkeyEvent>(null))
            .Switch()
            .Subscribe(evt =>
            {
                // Null is the marker emitted by Observable.Return when tracking is off, so the
                // state resets to inactive.
                if (evt == null)
                {
                    IsActive = false;
                    return;
                }

                var hotkey = evt.Hotkey;
                var isKeyDown = evt.KeyDown;
                Log.Verbose(() => $"Captured hotkey {hotkey}, keyDown: {isKeyDown}");
                // In Hold mode any release event clears IsActive, whichever key or button it came
                // from. Wheel events are also tagged as releases, so they clear it too.
                if (HotkeyMode == HotkeyMode.Hold && isKeyDown == false)
                {
                    IsActive = false;
                    return;
                }

                // Strict matching requires Equals to hold. When HasModifiers is set, the event's
                // modifier flags must also include every modifier of the cached gesture.
                if (IsEnabled && IgnoreModifiers == false &&
                    hotkeys.Items.Any(x => hotkey.Equals(x) && (HasModifiers == false || hotkey.ModifierKeys.HasFlag(x.ModifierKeys))))
                {
                    IsActive = true;
                }
                else if (IsEnabled && IgnoreModifiers && hotkeys.Items.Any(x => hotkey.Equals(x, true)))
                {
                    // Reached only when IgnoreModifiers is set and a cached gesture matches under
                    // the two-argument Equals overload.
                    IsActive = true;
                }
                else
                {
                    // Any other event, including a press that matches nothing, clears IsActive.
                    // Pressing an unrelated key therefore deactivates the tracker.
                    IsActive = false;
                }
            }, Log.HandleUnexpectedError)
            .AddTo(Anchors);

        // Starts the static CanSuppressHotkey-to-SuppressKey binding for this instance and ties
        // its lifetime to Anchors.
        PropertyBinder.Attach(this).AddTo(Anchors);
    }

    private IFluentLog Log { get; }

    public bool IsActive { [UsedImplicitly] get; private set; }

    public HotkeyGesture Hotkey { [UsedImplicitly] get; set; }

    public ReadOnlyObservableCollection<HotkeyGesture> Hotkeys { get; }

    public HotkeyMode HotkeyMode
    {
        [UsedImplicitly]
        get => hotkeyMode;
        set
        {
            // The guard stops redundant change notifications, which would otherwise re-emit
            // through WhenAnyValue(HotkeyMode) in the logging pipeline.
            if (hotkeyMode == value)
            {
                return;
            }

            hotkeyMode = value;
            RaisePropertyChanged(nameof(HotkeyMode));
        }
    }

    public bool IsEnabled { [UsedImplicitly] get; set; }

    public bool IgnoreModifiers
    {
        [UsedImplicitly]
        get => ignoreModifiers;
        set
        {
            if (ignoreModifiers == value)
            {
                return;
            }

            ignoreModifiers = value;
            RaisePropertyChanged(nameof(IgnoreModifiers));
        }
    }

    public bool HasModifiers { get; private set; }

    public bool SuppressKey { get; private set; }

    public bool CanSuppressHotkey { [UsedImplicitly] get; private set; }

    public bool HandleApplicationKeys { [UsedImplicitly] get; private set; }

    /// <summary>
    /// Only IsActive is cleared. The cache and the event subscriptions stay in place, so the next
    /// matching event activates the tracker again.
    /// </summary>
    public void Reset()
    {
        Log.Debug("Resetting hotkey tracker state");

        IsActive = false;
    }

    /// <summary>
    /// Returns true for empty and keyboard gestures and for mouse buttons other than Left and
    /// Right. It returns false for Left, Right and any gesture that is neither keyboard nor a mouse
    /// button.
    /// </summary>
    private static bool CaptureHotkeyMode(HotkeyGesture hotkey)
    {
        if (hotkey.IsEmpty)
        {
            return true;
        }

        if (hotkey.IsKeyboard)
        {
            return true;
        }

        if (!hotkey.IsMouseButton)
        {
            return false;
        }

        if (hotkey.MouseButton == MouseButton.Left)
        {
            return false;
        }

        return hotkey.MouseButton != MouseButton.Right;
    }

    /// <summary>
    /// Builds one merged stream containing only the event kinds that the cached gestures actually
    /// need.
    /// </summary>
    private IObservable<HotkeyEvent> GetHotkey(IKeyboardEventsSource src)
    {
        if (hotkeys.Count == 0)
        {
            Log.Debug(() => "Empty hotkeys filter is specified, hotkey tracker won't be activated");
            return Observable.Empty<HotkeyEvent>();
        }

        var observables = new List<IObservable<HotkeyEvent>>();
        if (hotkeys.Items.Any(x => x.IsKeyboard))
        {
            Log.Debug(() => "Capturing keyboard events");
            // Each raw event is wrapped with its gesture and the clock's time, then tagged as
            // press or release before being filtered by IsValidHotkey.
            observables.Add(src.WhenKeyDown.Select(x => HotkeyEvent.FromKeyArgs(x, clock)).Select(x => x.WithKeyDown(true)).Where(IsValidHotkey));
            observables.Add(src.WhenKeyUp.Select(x => HotkeyEvent.FromKeyArgs(x, clock)).Select(x => x.WithKeyDown(false)).Where(IsValidHotkey));
        }

        if (hotkeys.Items.Any(x => x.IsMouse))
        {
            Log.Debug(() => "Capturing mouse events");
            observables.Add(src.WhenMouseDown.Select(x => HotkeyEvent.FromMouseArgs(x, clock)).Select(x => x.WithKeyDown(true)).Where(IsValidHotkey));
            observables.Add(src.WhenMouseUp.Select(x => HotkeyEvent.FromMouseArgs(x, clock)).Select(x => x.WithKeyDown(false)).Where(IsValidHotkey));
        }

        if (hotkeys.Items.Any(x => x.IsMouseWheel))
        {
            Log.Debug(() => "Capturing mouse wheel events");
            // A wheel event has no separate press and release, so it is always tagged as a
            // release.
            observables.Add(src.WhenMouseWheel.Select(x => HotkeyEvent.FromMouseArgs(x, clock)).Select(x => x.WithKeyDown(false)).Where(IsValidHotkey));
        }

        // This happens when the cache holds gestures but none of them is keyboard, mouse or wheel.
        if (observables.Count == 0)
        {
            Log.Debug(() => "Resulting observable array is empty");
            return Observable.Empty<HotkeyEvent>();
        }

        return Observable.Merge(observables);
    }

    /// <summary>
    /// Pairs a gesture with the raw keyboard or mouse arguments that produced it. The With methods
    /// mutate this instance and return it; they do not create copies.
    /// </summary>
    private sealed record HotkeyEvent
    {
        private System.Windows.Forms.KeyEventArgs KeyEventArgs { get; init; }

        private MouseEventExtArgs MouseEventArgs { get; init; }

        public HotkeyGesture Hotkey { get; set; }

        /// <summary>
        /// The keyboard arguments take precedence over the mouse arguments. The result is false
        /// when neither is present.
        /// </summary>
        public bool IsHandled => KeyEventArgs != null ? KeyEventArgs.Handled : MouseEventArgs != null && MouseEventArgs.Handled;

        public bool KeyDown { get; set; }

        public DateTime Timestamp { get; set; }

        /// <summary>
        /// Sets Handled on whichever raw arguments are present, then returns the same instance for
        /// chaining.
        /// </summary>
        public HotkeyEvent MarkHandled()
        {
            if (KeyEventArgs != null)
            {
                KeyEventArgs.Handled = true;
            }

            if (MouseEventArgs != null)
            {
                MouseEventArgs.Handled = true;
            }

            return this;
        }

        public HotkeyEvent WithKeyDown(bool val)
        {
            KeyDown = val;
            return this;
        }

        public HotkeyEvent WithTimestamp(DateTime val)
        {
            Timestamp = val;
            return this;
        }

        public static HotkeyEvent FromMouseArgs(MouseEventExtArgs args, IClock clock)
        {
            return new HotkeyEvent
            {
                Hotkey = args.ToGesture(),
                MouseEventArgs = args,
                Timestamp = clock.UtcNow
            };
        }

        public static HotkeyEvent FromKeyArgs(System.Windows.Forms.KeyEventArgs args, IClock clock)
        {
            return new HotkeyEvent
            {
                Hotkey = args.ToGesture(),
                KeyEventArgs = args,
                Timestamp = clock.UtcNow
            };
        }
    }
}
