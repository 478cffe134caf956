/*
 * Sequence item that stores a TimeSpan delay and an IsKeypress flag, with no behavior of its own.
 */
using System;
using Unity;

namespace LorraLia.Zenvato.Controls
{
    public sealed class HotkeySequenceDelay : HotkeySequenceItem<HotkeySequenceDelayProperties>
    {
        public TimeSpan Delay { get; set; }

        public bool IsKeypress { get; set; }
    }
}
