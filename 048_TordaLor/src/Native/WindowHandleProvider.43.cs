/*
 * Wraps a raw window handle in a new WindowHandle on every call.
 */
using System;
using PInvoke;

namespace TordaLor.Native;

internal sealed class WindowHandleProvider : IWindowHandleProvider
{
    public IWindowHandle GetByWindowHandle(IntPtr hWnd)
    {
        return new WindowHandle(hWnd);
    }
}
