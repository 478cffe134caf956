/*
 * Converts browser keyboard, mouse and wheel events into HotkeyGesture values, with keys and
 * buttons from the WPF input types. Keyboard events take their modifiers from the event args.
 * Mouse and wheel events read the current system modifier state instead. The extension method and
 * the converter's keyboard overload use the same steps.
 */
using System;
using Microsoft.AspNetCore.Components.Web;
using TordaLor.Native;
using TordaLor.Scaffolding;
using TordaLor.UI;
using Key = System.Windows.Input.Key;
using ModifierKeys = System.Windows.Input.ModifierKeys;
using MouseButton = System.Windows.Input.MouseButton;
using MouseEventArgs = Microsoft.AspNetCore.Components.Web.MouseEventArgs;

namespace LorraLia.Blazor.Controls.Scaffolding;

public static class WebKeyboardEventArgsExtensions
{
    /// <summary>
    /// Left/right modifier keys are swapped after conversion. When the key maps to Key.None, the
    /// key is taken from the modifier set, so a gesture with only modifiers still has a key.
    /// </summary>
    public static HotkeyGesture ToHotkeyGesture(this KeyboardEventArgs args)
    {
        var key = args.ToWpfKey().SwapLeftRightModifiers();
        var mods = args.ToWpfModifierKeys();
        if (key == Key.None)
        {
            key = mods.ToKey();
        }

        var gesture = new HotkeyGesture(key, mods);
        return gesture;
    }
}

/// <summary>
/// A lazily created reactive singleton that implements the keyboard converter interface. It also
/// offers wheel and mouse overloads.
/// </summary>
public sealed class WebKeyToWpfKeyConverter : LazyReactiveObject<WebKeyToWpfKeyConverter>, TordaLor.Prism.IConverter<KeyboardEventArgs, HotkeyGesture>
{
    /// <summary>
    /// Negative DeltaY gives WheelUp and positive gives WheelDown. Zero falls through to a Key.None
    /// gesture that still carries the modifiers.
    /// </summary>
    public HotkeyGesture Convert(WheelEventArgs args)
    {
        var mods = KeyboardModifierUtils.GetKeyboardModifierState();

        switch (args.DeltaY)
        {
            case < 0:
                return new HotkeyGesture(MouseWheelAction.WheelUp, mods);
            case > 0:
                return new HotkeyGesture(MouseWheelAction.WheelDown, mods);
        }

        return new HotkeyGesture(Key.None, mods);
    }
        
    public HotkeyGesture Convert(MouseEventArgs args)
    {
        var mods = KeyboardModifierUtils.GetKeyboardModifierState();

        // DOM button codes are 0 left, 1 middle, 2 right, 3 back and 4 forward. Back and forward
        // map to XButton1 and XButton2. Any other code gives a Key.None gesture.
        switch (args.Button)
        {
            case 0:
                return new HotkeyGesture(MouseButton.Left, mods);
            case 1:
                return new HotkeyGesture(MouseButton.Middle, mods);
            case 2:
                return new HotkeyGesture(MouseButton.Right, mods);
            case 3:
                return new HotkeyGesture(MouseButton.XButton1, mods);
            case 4:
                return new HotkeyGesture(MouseButton.XButton2, mods);
        }
        
        return new HotkeyGesture(Key.None, mods);
    }

    public HotkeyGesture Convert(KeyboardEventArgs args)
    {
        var key = args.ToWpfKey().SwapLeftRightModifiers();
        var mods = args.ToWpfModifierKeys();
        if (key == Key.None)
        {
            key = mods.ToKey();
        }

        var gesture = new HotkeyGesture(key, mods);
        return gesture;
    }
}
