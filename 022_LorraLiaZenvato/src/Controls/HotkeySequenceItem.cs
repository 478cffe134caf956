/*
 * Generic base for sequence items that adds selection, focus and edit-mode flags on top of
 * AuraObjectBase.
 */
using LorraLia.Shared;
using LorraLia.Shared.Model;
using Unity;

namespace LorraLia.Zenvato.Controls
{
    public abstract class HotkeySequenceItem<T> : AuraObjectBase<T>, IHotkeySequenceItem
        where T : class, IAuraProperties, new()
    {
        public bool IsSelected { get; set; }

        public bool IsFocused { get; set; }

        public bool IsInEditMode { get; set; }
    }
}
