/*
 * Extracts WPF modifier flags from a Windows Forms key value through the ToModifiers extension, as
 * an IConverter.
 */
using System.Windows.Forms;
using System.Windows.Input;
using TordaLor.Prism;
using TordaLor.Scaffolding;
using Key = System.Windows.Forms.Keys;

namespace TordaLor.UI;

internal sealed class KeysToModifiersConverter : IConverter<Key, ModifierKeys>
{
    public ModifierKeys Convert(Key keyEvent)
    {
        return keyEvent.ToModifiers();
    }
}
