/*
 * Wraps a raw native window handle in a new WindowHandle on each call, with no caching.
 */
using System;

namespace TordaLor.Native;

internal sealed class NativeWindowHandleProvider : IWindowHandleProvider
{
    public IWindowHandle GetByWindowHandle(IntPtr windowHandle)
    {
        return new WindowHandle(windowHandle);
    }
}
