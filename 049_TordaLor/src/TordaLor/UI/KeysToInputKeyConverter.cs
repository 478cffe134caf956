/*
 * Adapts a Windows Forms key value to the WPF input key type through the ToInputKey extension.
 */
using System.Windows.Forms;
using System.Windows.Input;
using TordaLor.Prism;
using TordaLor.Scaffolding;
using Key = System.Windows.Forms.Keys;

namespace TordaLor.UI;

internal sealed class KeysToInputKeyConverter : IConverter<Key, System.Windows.Input.Key>
{
    public System.Windows.Input.Key Convert(Key keyEvent)
    {
        return keyEvent.ToInputKey();
    }
}
