/*
 * Turns a key value into its modifier-key flags by delegating to the ToModifiers extension.
 */
using System.Windows.Forms;
using System.Windows.Input;
using TordaLor.Prism;
using TordaLor.Scaffolding;

namespace TordaLor.UI
{
    internal sealed class KeysToModifierKeysConverter : IConverter<Keys, ModifierKeys>
    {
        public ModifierKeys Convert(Keys fromValue)
        {
            return fromValue.ToModifiers();
        }
    }
}
