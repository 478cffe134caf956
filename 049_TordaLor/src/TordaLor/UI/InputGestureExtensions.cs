using System.Windows.Input;
using WindowsHook;
using Keys = System.Windows.Forms.Keys;
using MouseButtons = System.Windows.Forms.MouseButtons;

namespace TordaLor.UI;

/// <summary>
/// Windows Forms keys and hook events as WPF keys and hotkey gestures.
/// </summary>
public static class InputGestureExtensions
{
    /// <summary>
    /// The key of the value, without its modifier flags.
    /// </summary>
    public static Key ToInputKey(this Keys keys)
    {
        return KeyInterop.KeyFromVirtualKey((int)(keys & Keys.KeyCode));
    }

    /// <summary>
    /// The modifier flags of the value (Control, Shift, Alt).
    /// </summary>
    public static ModifierKeys ToModifiers(this Keys keys)
    {
        var result = ModifierKeys.None;
        if (keys.HasFlag(Keys.Control))
        {
            result |= ModifierKeys.Control;
        }

        if (keys.HasFlag(Keys.Shift))
        {
            result |= ModifierKeys.Shift;
        }

        if (keys.HasFlag(Keys.Alt))
        {
            result |= ModifierKeys.Alt;
        }

        return result;
    }

    public static HotkeyGesture ToGesture(this System.Windows.Forms.KeyEventArgs args)
    {
        return new HotkeyGesture(args.KeyCode.ToInputKey(), args.Modifiers.ToModifiers());
    }

    /// <summary>
    /// A wheel gesture when the event scrolled, else a gesture of its button; with the modifier
    /// keys held at the time.
    /// </summary>
    public static HotkeyGesture ToGesture(this MouseEventExtArgs args)
    {
        var modifiers = System.Windows.Forms.Control.ModifierKeys.ToModifiers();
        if (args.Delta != 0)
        {
            return new HotkeyGesture(args.Delta > 0 ? MouseWheelAction.WheelUp : MouseWheelAction.WheelDown, modifiers);
        }

        return args.Button switch
        {
            MouseButtons.Left => new HotkeyGesture(MouseButton.Left, modifiers),
            MouseButtons.Right => new HotkeyGesture(MouseButton.Right, modifiers),
            MouseButtons.Middle => new HotkeyGesture(MouseButton.Middle, modifiers),
            MouseButtons.XButton1 => new HotkeyGesture(MouseButton.XButton1, modifiers),
            MouseButtons.XButton2 => new HotkeyGesture(MouseButton.XButton2, modifiers),
            _ => new HotkeyGesture(Key.None, modifiers),
        };
    }
}
