/*
 * Wraps each raw handle in a new WindowHandle, with no caching.
 */
using System;

namespace TordaLor.Native
{
    internal sealed class WindowHandleProvider : IWindowHandleProvider
    {
        public IWindowHandle GetByWindowHandle(IntPtr hwnd)
        {
            return new WindowHandle(hwnd);
        }
    }
}
