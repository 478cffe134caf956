/*
 * Turns a FontAwesome icon value into the string for the Unicode code point equal to its number.
 */
using FontAwesome.WPF;

namespace TordaLor.Scaffolding
{
    public static class FontAwesomeIconsExtensions
    {
        public static string ToIcon(this FontAwesomeIcon icon)
        {
            return char.ConvertFromUtf32((int) icon);
        }
    }
}
