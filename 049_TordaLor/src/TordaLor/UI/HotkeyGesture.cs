using System;
using System.ComponentModel;
using System.Windows.Input;

namespace TordaLor.UI;

public enum MouseWheelAction
{
    None,
    WheelUp,
    WheelDown,
}

public enum HotkeyMode
{
    /// <summary>
    /// Each press switches the hotkey on or off.
    /// </summary>
    Toggle,

    /// <summary>
    /// The hotkey is on while held.
    /// </summary>
    Hold,
}

/// <summary>
/// A key, mouse button or wheel action with the modifier keys held with it, e.g. CTRL+A; written
/// and read as text by <see cref="HotkeyGestureConverter"/>.
/// </summary>
[TypeConverter(typeof(HotkeyGestureConverter))]
public sealed class HotkeyGesture : IEquatable<HotkeyGesture>
{
    public HotkeyGesture()
        : this(Key.None)
    {
    }

    public HotkeyGesture(Key key, ModifierKeys modifierKeys = ModifierKeys.None)
    {
        Key = key;
        ModifierKeys = modifierKeys;
    }

    public HotkeyGesture(MouseButton mouseButton, ModifierKeys modifierKeys = ModifierKeys.None)
    {
        MouseButton = mouseButton;
        ModifierKeys = modifierKeys;
    }

    public HotkeyGesture(MouseWheelAction mouseWheel, ModifierKeys modifierKeys = ModifierKeys.None)
    {
        MouseWheel = mouseWheel;
        ModifierKeys = modifierKeys;
    }

    public Key Key { get; }

    public ModifierKeys ModifierKeys { get; }

    public MouseButton? MouseButton { get; }

    public MouseWheelAction MouseWheel { get; }

    public bool IsKeyboard => Key != Key.None;

    public bool IsMouseButton => MouseButton != null;

    public bool IsMouseWheel => MouseWheel != MouseWheelAction.None;

    public bool IsMouse => IsMouseButton || IsMouseWheel;

    public bool IsEmpty => !IsKeyboard && !IsMouse && ModifierKeys == ModifierKeys.None;

    public bool Equals(HotkeyGesture other)
    {
        return Equals(other, false);
    }

    /// <summary>
    /// With ignoreModifiers, CTRL+A equals A.
    /// </summary>
    public bool Equals(HotkeyGesture other, bool ignoreModifiers)
    {
        if (other is null)
        {
            return false;
        }

        return Key == other.Key &&
               MouseButton == other.MouseButton &&
               MouseWheel == other.MouseWheel &&
               (ignoreModifiers || ModifierKeys == other.ModifierKeys);
    }

    public override bool Equals(object obj)
    {
        return obj is HotkeyGesture other && Equals(other);
    }

    public override int GetHashCode()
    {
        return HashCode.Combine(Key, ModifierKeys, MouseButton, MouseWheel);
    }

    public override string ToString()
    {
        return IsEmpty ? "None" : HotkeyGestureConverter.Instance.ConvertToString(this);
    }
}

public interface IHotkeyConverter
{
    string ConvertToString(HotkeyGesture value);

    HotkeyGesture ConvertFromString(string value);
}

/// <summary>
/// On while its hotkey is active.
/// </summary>
public interface IHotkeyListener : INotifyPropertyChanged
{
    bool Activated { get; }
}

public static class WellKnownHotkeySchedulers
{
    /// <summary>
    /// Hotkey state changes are published on the UI scheduler.
    /// </summary>
    public const string UI = "UiScheduler";
}
