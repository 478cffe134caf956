/*
 * Wraps a raw window handle in a new ActiveProxyWindow on every call, with no caching.
 */
using System;

namespace TordaLor.Native;

internal sealed class WindowHandleProvider : IWindowHandleProvider
{
    public IWindowHandle GetByWindowHandle(IntPtr hWnd)
    {
        return new ActiveProxyWindow(hWnd);
    }
}
