using LorraLia.Shared.Model;
using LorraLia.Shared.Triggers;
using ReactiveUI;
using TordaLor.Scaffolding;

namespace LorraLia.DefaultAuras.Triggers.HotkeyIsActive;

/// <summary>
/// Trigger that follows the hotkey tracker (held or toggled hotkey, or any key of the chosen HotkeySet), gated by the
/// linked auras: with links that are not active the trigger stays off, unless IgnoreLinkIfHotkeyIsActive keeps an
/// already active hotkey on. ResetKeysIfLinkIsNotActive clears the hotkey state whenever the link goes off.
/// </summary>
internal sealed class HotkeyIsActiveTrigger : LegacyAuraTriggerBase<HotkeyIsActiveProperties>, IHotkeyIsActiveTrigger
{
    private readonly IHotkeyTracker hotkeyTracker;
    private readonly IHotkeyConverter hotkeyConverter;
    private HotkeyGesture[] trackedGestures = Array.Empty<HotkeyGesture>();

    public HotkeyIsActiveTrigger(
        IHotkeyTracker hotkeyTracker,
        IHotkeyConverter hotkeyConverter,
        IAuraListStateEvaluator linkedAuras)
    {
        this.hotkeyTracker = hotkeyTracker;
        this.hotkeyConverter = hotkeyConverter;
        LinkedAuras = linkedAuras.AddTo(Anchors);
        if (hotkeyTracker is IDisposable disposableTracker)
        {
            disposableTracker.AddTo(Anchors);
        }

        this.WhenAnyValue(x => x.Hotkey, x => x.HotkeySet, GetGestures)
            .SubscribeSafe(x =>
            {
                hotkeyTracker.Remove(trackedGestures);
                trackedGestures = x;
                hotkeyTracker.Add(x);
            }, Log.HandleUiException)
            .AddTo(Anchors);
        hotkeyTracker.IsEnabled = true;

        hotkeyTracker.WhenAnyValue(x => x.IsActive)
            .SubscribeSafe(x => TriggerValue = x, Log.HandleUiException)
            .AddTo(Anchors);

        linkedAuras.WhenAnyValue(x => x.IsActive, x => x.Count, (isActive, count) => count == 0 || isActive == true)
            .SubscribeSafe(x => LinkIsActive = x, Log.HandleUiException)
            .AddTo(Anchors);

        this.WhenAnyValue(x => x.LinkIsActive)
            .Where(x => !x && ResetKeysIfLinkIsNotActive)
            .SubscribeSafe(_ => hotkeyTracker.Reset(), Log.HandleUiException)
            .AddTo(Anchors);

        this.WhenAnyValue(x => x.TriggerValue, x => x.LinkIsActive, x => x.IgnoreLinkIfHotkeyIsActive, (value, linkIsActive, ignoreLink) =>
                linkIsActive || (ignoreLink && value == true) ? value : false)
            .SubscribeSafe(OnTrigger, Log.HandleUiException)
            .AddTo(Anchors);
    }

    [AuraProperty]
    public HotkeyGesture Hotkey { get; set; }

    [AuraProperty]
    public HotkeyMode HotkeyMode
    {
        get => hotkeyTracker.HotkeyMode;
        set => hotkeyTracker.HotkeyMode = value;
    }

    [AuraProperty]
    public bool SuppressKey { get; set; }

    [AuraProperty]
    public bool IgnoreModifiers
    {
        get => hotkeyTracker.IgnoreModifiers;
        set => hotkeyTracker.IgnoreModifiers = value;
    }

    [AuraProperty]
    public bool HandleApplicationKeys { get; set; }

    public IAuraListStateEvaluator LinkedAuras { get; }

    public bool LinkIsActive { get; private set; }

    [AuraProperty]
    public HotkeySet HotkeySet { get; set; }

    public bool HasModifiersInHotkey => hotkeyTracker.HasModifiers;

    public bool? TriggerValue { get; set; }

    [AuraProperty]
    public bool ResetKeysIfLinkIsNotActive { get; set; }

    [AuraProperty]
    public bool IgnoreLinkIfHotkeyIsActive { get; set; }

    private static HotkeyGesture[] GetGestures(HotkeyGesture hotkey, HotkeySet hotkeySet)
    {
        var keyboard = Enum.GetValues<Key>().Where(x => x != Key.None).Distinct().Select(x => new HotkeyGesture(x));
        var mouse = Enum.GetValues<MouseButton>().Select(x => new HotkeyGesture(x));
        return hotkeySet switch
        {
            HotkeySet.Keyboard => keyboard.ToArray(),
            HotkeySet.Mouse => mouse.ToArray(),
            HotkeySet.Any => keyboard.Concat(mouse).ToArray(),
            _ => hotkey == null ? Array.Empty<HotkeyGesture>() : new[] { hotkey }
        };
    }

    protected override void VisitLoad(HotkeyIsActiveProperties source)
    {
        base.VisitLoad(source);
        Hotkey = string.IsNullOrEmpty(source.Hotkey) ? null : hotkeyConverter.ConvertFromString(source.Hotkey);
        HotkeyMode = source.HotkeyMode;
        HotkeySet = source.HotkeySet ?? HotkeySet.None;
        SuppressKey = source.SuppressKey;
        IgnoreModifiers = source.IgnoreModifiers;
        HandleApplicationKeys = source.HandleApplicationKeys;
        ResetKeysIfLinkIsNotActive = source.ResetKeysIfLinkIsNotActive;
        IgnoreLinkIfHotkeyIsActive = source.IgnoreLinkIfHotkeyIsActive;
        LinkedAuras.Properties = source.EvaluatorProperties;
    }

    protected override void VisitSave(HotkeyIsActiveProperties target)
    {
        base.VisitSave(target);
        target.Hotkey = Hotkey == null ? null : hotkeyConverter.ConvertToString(Hotkey);
        target.HotkeyMode = HotkeyMode;
        target.HotkeySet = HotkeySet;
        target.SuppressKey = SuppressKey;
        target.IgnoreModifiers = IgnoreModifiers;
        target.HandleApplicationKeys = HandleApplicationKeys;
        target.ResetKeysIfLinkIsNotActive = ResetKeysIfLinkIsNotActive;
        target.IgnoreLinkIfHotkeyIsActive = IgnoreLinkIfHotkeyIsActive;
        target.EvaluatorProperties = LinkedAuras.Properties;
    }
}
