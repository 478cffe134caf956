using System;
using System.Drawing;
using PInvoke;

namespace TordaLor.Native
{
    internal sealed partial class WindowHandle
    {
        /// <summary>
        /// Read on each access, since a window changes its extended styles while it lives.
        /// </summary>
        public User32.WindowStylesEx WindowStylesEx => (User32.WindowStylesEx)User32.GetWindowLong(Handle, User32.WindowLongIndexFlags.GWL_EXSTYLE);

        public bool IsVisible => User32.IsWindowVisible(Handle);

        public bool IsIconic => User32.IsIconic(Handle);

        public void Dispose()
        {
            if (icon.IsValueCreated)
            {
                icon.Value?.Dispose();
            }
        }

        private static Icon GetWindowIcon(IntPtr hwnd)
        {
            return UnsafeNative.ExtractIcon(hwnd);
        }
    }
}
