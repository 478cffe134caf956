namespace LorraLia.Zenvato.Controls
{
    /// <summary>
    /// One step of a hotkey sequence with its editor state.
    /// </summary>
    public interface IHotkeySequenceItem
    {
        bool IsSelected { get; set; }

        bool IsFocused { get; set; }

        bool IsInEditMode { get; set; }
    }
}
