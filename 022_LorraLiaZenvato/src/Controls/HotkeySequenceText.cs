/*
 * Sequence item that carries text together with the SendTextMethod used to send it.
 */
using LorraLia.Zenvato.Actions.SendText;

namespace LorraLia.Zenvato.Controls
{
    public sealed class HotkeySequenceText : HotkeySequenceItem<HotkeySequenceTextProperties>
    {
        public string Text { get; set; }

        public SendTextMethod Method { get; set; }
    }
}
