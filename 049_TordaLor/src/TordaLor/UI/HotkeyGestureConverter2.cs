/*
 * Splits a Windows Forms key value into its main key and its modifier flags and packs both into a
 * hotkey gesture.
 */
using TordaLor.Prism;
using TordaLor.Scaffolding;

namespace TordaLor.UI;

internal sealed class HotkeyGestureConverter2 :
    IConverter<System.Windows.Forms.Keys, HotkeyGesture>
{
    public HotkeyGesture Convert(System.Windows.Forms.Keys v)
    {
        var key = v.ToInputKey();
        var modifiers = v.ToModifiers();
        return new HotkeyGesture(key, modifiers);
    }
}
