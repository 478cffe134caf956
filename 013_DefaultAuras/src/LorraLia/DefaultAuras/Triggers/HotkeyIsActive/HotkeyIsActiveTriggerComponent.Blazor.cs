namespace LorraLia.DefaultAuras.Triggers.HotkeyIsActive;

[BlazorView(DataContextType = typeof(HotkeyIsActiveTrigger))]
public partial class HotkeyIsActiveTriggerComponent : BlazorReactiveComponent
{
    [Inject]
    public IHotkeyConverter HotkeyConverter { get; init; }

    /// <summary>
    /// The typed text is read by the hotkey converter (as the trigger reads its saved hotkey); text that names no key
    /// leaves the hotkey as it was and is reported through the trigger's error provider.
    /// </summary>
    private void SetHotkey(IHotkeyIsActiveTrigger trigger, string text)
    {
        try
        {
            trigger.Hotkey = HotkeyConverter.ConvertFromString(text);
        }
        catch (Exception e) when (e is ArgumentException or KeyNotFoundException)
        {
            trigger.ErrorProvider.SetError(new ErrorInfo($"Hotkey {text} is not valid: {e.Message}", DateTimeOffset.Now) { Exception = e });
        }
    }
}
