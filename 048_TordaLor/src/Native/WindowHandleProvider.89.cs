/*
 * Wraps a raw native window handle in a new WindowHandle on every request, with no caching.
 */
using System;

namespace TordaLor.Native
{
    internal sealed class WindowHandleProvider : IWindowHandleProvider
    {
        public IWindowHandle GetByWindowHandle(IntPtr windowHandle)
        {
            return new WindowHandle(windowHandle);
        }
    }
}
