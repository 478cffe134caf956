/*
 * Pulls the modifier flags out of a Windows Forms key value as WPF modifier keys by way of the
 * shared extension.
 */
using TordaLor.Prism;
using TordaLor.Scaffolding;

namespace TordaLor.UI;

internal sealed class KeysToModifiersConverter : IConverter<System.Windows.Forms.Keys, System.Windows.Input.ModifierKeys>
{
    public System.Windows.Input.ModifierKeys Convert(System.Windows.Forms.Keys v)
    {
        return v.ToModifiers();
    }
}
