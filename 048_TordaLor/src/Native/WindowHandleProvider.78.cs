/*
 * Wraps a raw native handle value in a new WindowHandle on every call, with nothing cached.
 */
using System;

namespace TordaLor.Native
{
    internal sealed class WindowHandleProvider : IWindowHandleProvider
    {
        public IWindowHandle GetByWindowHandle(nint handle)
        {
            IntPtr windowHandle = handle;
            return new WindowHandle(windowHandle);
        }
    }
}
