/*
 * Sequence item that pairs a hotkey gesture with optional mouse position data and a nullable down
 * state.
 */
using System.Drawing;
using LorraLia.Shared.Model;
using TordaLor.UI;
using Unity;

namespace LorraLia.Zenvato.Controls
{
    public sealed class HotkeySequenceHotkey : HotkeySequenceItem<HotkeySequenceHotkeyProperties>
    {
        public static readonly Point DefaultMousePosition;

        public HotkeyGesture Hotkey { get; set; }

        public bool IsRelative { get; set; }

        public Point? MousePosition { get; set; }

        /// <summary>
        /// Unity fills this by property injection, and init allows assignment only while the object
        /// is initialized.
        /// </summary>
        [Dependency]
        public IComplexPositionModel MousePositionModel { get; init; }

        public bool HasMousePosition => MousePosition.HasValue;

        /// <summary>
        /// A null Hotkey counts as not a mouse gesture instead of throwing.
        /// </summary>
        public bool IsMouse => Hotkey?.IsMouse ?? false;

        public bool? IsDown { get; set; }
    }
}
