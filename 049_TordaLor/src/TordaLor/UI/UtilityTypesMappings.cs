/*
 * Wraps the Keys extension methods ToInputKey and ToModifiers as IConverter implementations. Each
 * maps a Windows Forms key value to a WPF Key, to its ModifierKeys, or to both combined into a
 * HotkeyGesture.
 */
using System;
using System.Windows.Forms;
using System.Windows.Input;
using TordaLor.Prism;
using TordaLor.Scaffolding;

namespace TordaLor.UI;

internal sealed class HotkeyGestureConverter : IConverter<Keys, HotkeyGesture>
{
    public HotkeyGesture Convert(Keys value)
    {
        var key = value.ToInputKey();
        var mod = value.ToModifiers();
        return new HotkeyGesture(key, mod);
    }
}

internal sealed class KeysToInputKeyConverter : IConverter<Keys, Key>
{
    public Key Convert(Keys value)
    {
        return value.ToInputKey();
    }
}

internal sealed class KeysToModifiersConverter : IConverter<Keys, ModifierKeys>
{
    public ModifierKeys Convert(Keys value)
    {
        return value.ToModifiers();
    }
} 
