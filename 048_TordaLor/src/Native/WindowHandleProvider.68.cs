/*
 * Wraps a raw native handle in a new NativeWindowHandle on each call, without caching.
 */
using System;

namespace TordaLor.Native
{
    internal sealed class WindowHandleProvider : IWindowHandleProvider
    {
        public IWindowHandle GetByWindowHandle(IntPtr windowHandle)
        {
            return new NativeWindowHandle(windowHandle);
        }
    }
}
