/*
 * Wraps each raw window handle in a fresh WindowHandle, with no caching.
 */
using System;
using TordaLor.Native;

namespace TordaLor.Native;

internal sealed class WindowHandleProvider : IWindowHandleProvider
{
    public IWindowHandle GetByWindowHandle(IntPtr hwnd)
    {
        return new WindowHandle(hwnd);
    }
}
