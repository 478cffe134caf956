/*
 * Turns a Windows Forms key value into the matching WPF input key by way of the shared extension.
 */
using TordaLor.Prism;
using TordaLor.Scaffolding;

namespace TordaLor.UI;

internal sealed class KeysToInputKeyConverter :
    IConverter<System.Windows.Forms.Keys, System.Windows.Input.Key>
{
    public System.Windows.Input.Key Convert(System.Windows.Forms.Keys v)
    {
        return v.ToInputKey();
    }
}
