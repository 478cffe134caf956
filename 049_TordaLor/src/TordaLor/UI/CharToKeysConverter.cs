/*
 * Maps a character to a WinForms Keys value, including Shift, Control and Alt modifiers. It asks
 * Windows which key and shift state would type the character, using either the current thread's
 * layout or the handle of a given KeyboardLayout.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using TordaLor.Logging;
using TordaLor.Native;
using TordaLor.Prism;
using TordaLor.Scaffolding;
using TordaLor.Services;

namespace TordaLor.UI;

internal sealed class CharToKeysConverter : IConverter<char, Keys>,
    IConverter<(char symbol, KeyboardLayout layout), Keys>
{
    private static readonly IFluentLog Log = typeof(CharToKeysConverter).PrepareLogger();

    [DllImport("user32.dll", CharSet = CharSet.Unicode)]
    private static extern short VkKeyScan(char ch);
    [DllImport("user32.dll", CharSet = CharSet.Unicode)]
    private static extern short VkKeyScanEx(char ch, IntPtr keyboardLayout);
        
    public Keys Convert((char symbol, KeyboardLayout layout) values)
    {
        return Convert(values.symbol, values.layout);
    }

    public Keys Convert(char valueInput)
    {
        return Convert(VkKeyScan(valueInput));
    }

    /// <summary>
    /// A null layout falls back to the current-layout lookup rather than passing a handle.
    /// </summary>
    private Keys Convert(char valueInput, KeyboardLayout layout)
    {
        if (layout == null)
        {
            return Convert(valueInput);
        }
            
        var vkKey = VkKeyScanEx(valueInput, layout.Handle);

        return Convert(vkKey);
    }
        
    /// <summary>
    /// The low byte is the virtual key and the high byte is the shift state. For example, 0x0141
    /// gives Keys.A | Keys.Shift, while -1 (no key types the character) shifts to -1, fails the
    /// 0x38 test and yields Keys.None.
    /// </summary>
    private static Keys Convert(short vkKey)
    {
        var code = vkKey & 0xFF;
        var shiftState = vkKey >> 8;
        var virtualKey = (Keys)code;

        // Shift-state bits other than Shift, Control and Alt cannot be expressed in Keys, so such
        // characters are rejected.
        if ((shiftState & 0x38) != 0)
        {
            return Keys.None;
        }

        if ((shiftState & 1) != 0) // Shift
        {
            virtualKey |= Keys.Shift;
        }
        if ((shiftState & 2) != 0) // Control
        {
            virtualKey |= Keys.Control;
        }
        if ((shiftState & 4) != 0) // Alt
        {
            virtualKey |= Keys.Alt;
        }

        return virtualKey;
    }
}
