using System;
using System.Collections.Generic;
using Microsoft.AspNetCore.Components.Web;
using Key = System.Windows.Input.Key;
using ModifierKeys = System.Windows.Input.ModifierKeys;

namespace LorraLia.Blazor.Controls.Scaffolding;

/// <summary>
/// Maps browser keyboard events (KeyboardEvent.code and the modifier flags) to WPF keys.
/// </summary>
public static class WebKeyConversions
{
    private static readonly IReadOnlyDictionary<string, Key> KeysByCode = new Dictionary<string, Key>(StringComparer.Ordinal)
    {
        ["Enter"] = Key.Return,
        ["NumpadEnter"] = Key.Return,
        ["Escape"] = Key.Escape,
        ["Space"] = Key.Space,
        ["Tab"] = Key.Tab,
        ["Backspace"] = Key.Back,
        ["Delete"] = Key.Delete,
        ["Insert"] = Key.Insert,
        ["Home"] = Key.Home,
        ["End"] = Key.End,
        ["PageUp"] = Key.PageUp,
        ["PageDown"] = Key.PageDown,
        ["ArrowUp"] = Key.Up,
        ["ArrowDown"] = Key.Down,
        ["ArrowLeft"] = Key.Left,
        ["ArrowRight"] = Key.Right,
        ["ShiftLeft"] = Key.LeftShift,
        ["ShiftRight"] = Key.RightShift,
        ["ControlLeft"] = Key.LeftCtrl,
        ["ControlRight"] = Key.RightCtrl,
        ["AltLeft"] = Key.LeftAlt,
        ["AltRight"] = Key.RightAlt,
        ["MetaLeft"] = Key.LWin,
        ["MetaRight"] = Key.RWin,
        ["CapsLock"] = Key.CapsLock,
        ["NumLock"] = Key.NumLock,
        ["ScrollLock"] = Key.Scroll,
        ["Pause"] = Key.Pause,
        ["PrintScreen"] = Key.PrintScreen,
        ["ContextMenu"] = Key.Apps,
        ["Minus"] = Key.OemMinus,
        ["Equal"] = Key.OemPlus,
        ["BracketLeft"] = Key.OemOpenBrackets,
        ["BracketRight"] = Key.OemCloseBrackets,
        ["Semicolon"] = Key.OemSemicolon,
        ["Quote"] = Key.OemQuotes,
        ["Backquote"] = Key.OemTilde,
        ["Backslash"] = Key.OemBackslash,
        ["Comma"] = Key.OemComma,
        ["Period"] = Key.OemPeriod,
        ["Slash"] = Key.OemQuestion,
        ["NumpadAdd"] = Key.Add,
        ["NumpadSubtract"] = Key.Subtract,
        ["NumpadMultiply"] = Key.Multiply,
        ["NumpadDivide"] = Key.Divide,
        ["NumpadDecimal"] = Key.Decimal,
    };

    /// <summary>
    /// The key of the event by its physical code: "KeyA" is A, "Digit1" is D1, "Numpad1" is NumPad1,
    /// "F5" is F5; Key.None for a code with no WPF key.
    /// </summary>
    public static Key ToWpfKey(this KeyboardEventArgs args)
    {
        var code = args.Code ?? string.Empty;
        if (KeysByCode.TryGetValue(code, out var key))
        {
            return key;
        }

        var name = code.StartsWith("Key", StringComparison.Ordinal) ? code[3..]
            : code.StartsWith("Digit", StringComparison.Ordinal) ? "D" + code[5..]
            : code.StartsWith("Numpad", StringComparison.Ordinal) ? "NumPad" + code[6..]
            : code;
        return name.Length > 0 && Enum.TryParse(name, ignoreCase: false, out key) ? key : Key.None;
    }

    public static ModifierKeys ToWpfModifierKeys(this KeyboardEventArgs args)
    {
        var result = ModifierKeys.None;
        if (args.CtrlKey)
        {
            result |= ModifierKeys.Control;
        }

        if (args.ShiftKey)
        {
            result |= ModifierKeys.Shift;
        }

        if (args.AltKey)
        {
            result |= ModifierKeys.Alt;
        }

        if (args.MetaKey)
        {
            result |= ModifierKeys.Windows;
        }

        return result;
    }

    /// <summary>
    /// Exchanges the left and right forms of a modifier key (LeftCtrl for RightCtrl and back); other
    /// keys stay as they are.
    /// </summary>
    public static Key SwapLeftRightModifiers(this Key key)
    {
        return key switch
        {
            Key.LeftShift => Key.RightShift,
            Key.RightShift => Key.LeftShift,
            Key.LeftCtrl => Key.RightCtrl,
            Key.RightCtrl => Key.LeftCtrl,
            Key.LeftAlt => Key.RightAlt,
            Key.RightAlt => Key.LeftAlt,
            Key.LWin => Key.RWin,
            Key.RWin => Key.LWin,
            _ => key
        };
    }

    /// <summary>
    /// The key of a modifier held alone (Control gives LeftCtrl); with several held, Control wins
    /// over Shift, Shift over Alt, Alt over Windows.
    /// </summary>
    public static Key ToKey(this ModifierKeys modifiers)
    {
        if (modifiers.HasFlag(ModifierKeys.Control))
        {
            return Key.LeftCtrl;
        }

        if (modifiers.HasFlag(ModifierKeys.Shift))
        {
            return Key.LeftShift;
        }

        if (modifiers.HasFlag(ModifierKeys.Alt))
        {
            return Key.LeftAlt;
        }

        return modifiers.HasFlag(ModifierKeys.Windows) ? Key.LWin : Key.None;
    }
}

/// <summary>
/// Reads the modifier keys held right now from the system keyboard state.
/// </summary>
public static class KeyboardModifierUtils
{
    public static ModifierKeys GetKeyboardModifierState()
    {
        var keys = System.Windows.Forms.Control.ModifierKeys;
        var result = ModifierKeys.None;
        if (keys.HasFlag(System.Windows.Forms.Keys.Control))
        {
            result |= ModifierKeys.Control;
        }

        if (keys.HasFlag(System.Windows.Forms.Keys.Shift))
        {
            result |= ModifierKeys.Shift;
        }

        if (keys.HasFlag(System.Windows.Forms.Keys.Alt))
        {
            result |= ModifierKeys.Alt;
        }

        return result;
    }
}
