using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using DynamicData;

namespace TordaLor.UI;

/// <summary>
/// Active while one of its hotkeys is held (Hold) or since it was pressed (Toggle).
/// </summary>
public interface IHotkeyTracker : INotifyPropertyChanged
{
    bool IsActive { get; }

    bool IsEnabled { get; set; }

    HotkeyGesture Hotkey { get; set; }

    ReadOnlyObservableCollection<HotkeyGesture> Hotkeys { get; }

    HotkeyMode HotkeyMode { get; set; }

    bool IgnoreModifiers { get; set; }

    bool HasModifiers { get; }

    bool SuppressKey { get; }

    void Add(IEnumerable<HotkeyGesture> gestures);

    void Remove(IEnumerable<HotkeyGesture> gestures);

    void Reset();
}

internal sealed partial class HotkeyTracker
{
    public void Add(IEnumerable<HotkeyGesture> gestures)
    {
        hotkeys.AddOrUpdate(gestures.Where(x => x != null && !x.IsEmpty));
        HasModifiers = hotkeys.Items.Any(x => x.ModifierKeys != ModifierKeys.None);
    }

    public void Remove(IEnumerable<HotkeyGesture> gestures)
    {
        hotkeys.RemoveKeys(gestures.Where(x => x != null));
        HasModifiers = hotkeys.Items.Any(x => x.ModifierKeys != ModifierKeys.None);
    }

    /// <summary>
    /// Events already handled elsewhere count only when application keys are handled too.
    /// </summary>
    private bool IsValidHotkey(HotkeyEvent hotkeyEvent)
    {
        return hotkeyEvent.Hotkey is { IsEmpty: false } && (!hotkeyEvent.IsHandled || HandleApplicationKeys);
    }
}
