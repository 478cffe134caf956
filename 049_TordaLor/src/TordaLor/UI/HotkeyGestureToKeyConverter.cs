using System.Windows.Forms;
using System.Windows.Input;
using TordaLor.Prism;
using TordaLor.Scaffolding;

namespace TordaLor.UI
{
    /// <summary>
    /// Maps a Windows Forms key code onto the WPF key value.
    /// </summary>
    internal sealed class KeysToInputKeyConverter : IConverter<Keys, Key>
    {
        public Key Convert(Keys fromValue)
        {
            return fromValue.ToInputKey();
        }
    }

    /// <summary>
    /// Keeps only the modifier part of a combined key code.
    /// </summary>
    internal sealed class KeysToModifierKeysConverter : IConverter<Keys, ModifierKeys>
    {
        public ModifierKeys Convert(Keys fromValue)
        {
            return fromValue.ToModifiers();
        }
    }

    internal sealed class KeysToHotkeyGestureConverter : IConverter<Keys, HotkeyGesture>
    {
        public HotkeyGesture Convert(Keys fromValue)
        {
            // Both the key and its modifiers are taken from the same combined value, so a single
            // code yields a gesture holding both parts.
            var key = fromValue.ToInputKey();
            var modifier = fromValue.ToModifiers();
            return new HotkeyGesture(key, modifier);
        }
    }
}
