/*
 * Each call wraps the raw handle in a new WindowHandle, without caching.
 */
using System;

namespace TordaLor.Native;

internal sealed class WindowHandleProvider : IWindowHandleProvider
{
    public IWindowHandle GetByWindowHandle(IntPtr hwnd)
    {
        return new WindowHandle(hwnd);
    }
}
