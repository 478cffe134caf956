/*
 * Turns a Windows Forms key value into a hotkey gesture, splitting it into key and modifiers
 * through the ToInputKey and ToModifiers extensions.
 */
using System.Windows.Forms;
using System.Windows.Input;
using TordaLor.Prism;
using TordaLor.Scaffolding;
using Key = System.Windows.Forms.Keys;

namespace TordaLor.UI;

internal sealed class KeysToHotkeyGestureConverter : IConverter<Key, HotkeyGesture>
{
    public HotkeyGesture Convert(Key keyEvent)
    {
        var inputKey = keyEvent.ToInputKey();
        var modifiers = keyEvent.ToModifiers();
        return new HotkeyGesture(inputKey, modifiers);
    }
}
