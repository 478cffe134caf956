/*
 * Finds the WinForms Keys value that types a character. It asks Win32 VkKeyScan or VkKeyScanEx for
 * the key and its shift state, and both public overloads end in the static decoder.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using TordaLor.Logging;
using TordaLor.Prism;
using TordaLor.Scaffolding;
using TordaLor.Services;

namespace TordaLor.UI
{
    internal sealed class CharToKeysConverter : IConverter<char, Keys>, IConverter<(char, KeyboardLayout), Keys>
    {
        private static readonly IFluentLog Log = typeof(CharToKeysConverter).PrepareLogger();

        [DllImport("user32.dll", EntryPoint = "VkKeyScan", CharSet=CharSet.Unicode)]
        private static extern short VkKeyScan(char symbol);

        [DllImport("user32.dll", EntryPoint = "VkKeyScanEx", CharSet=CharSet.Unicode)]
        private static extern short VkKeyScanEx(char symbol, IntPtr keyboardLayout);

        public Keys Convert((char, KeyboardLayout) value) => 
            ConvertInternal(value.Item1, value.Item2);

        public Keys Convert(char value) => 
            ConvertInternal(VkKeyScan(value));

        private Keys ConvertInternal(char symbol, KeyboardLayout layout)
        {
            // A null layout falls back to VkKeyScan, which uses the calling thread's active
            // keyboard layout.
            if (layout == null)
            {
                return Convert(symbol);
            }

            return ConvertInternal(VkKeyScanEx(symbol, layout.Handle));
        }

        /// <summary>
        /// Win32 packs the virtual-key code in the low byte and the shift state in the high byte.
        /// For 'A' on a US layout, 0x0141 decodes to Keys.A | Keys.Shift.
        /// </summary>
        private static Keys ConvertInternal(short keyInfo)
        {
            var ascii = keyInfo & 0xFF;
            var kenInfoFlags = keyInfo >> 8;
            Keys result = (Keys) ascii;
            // An unmappable character returns -1, and the arithmetic shift keeps bits 0x38 set, so
            // it yields Keys.None.
            if ((kenInfoFlags & 0x38) != 0)
            {
                return Keys.None;
            }

            if ((kenInfoFlags & 0x1) != 0)
            {
                result |= Keys.Shift;
            }

            if ((kenInfoFlags & 0x2) != 0)
            {
                result |= Keys.Control;
            }

            if ((kenInfoFlags & 0x4) != 0)
            {
                result |= Keys.Alt;
            }

            return result;
        }
    }
}
