/*
 * Wraps a raw window handle in a new WindowHandle on every call, with nothing cached.
 */
using System;
using TordaLor.UI;
using TordaLor.WinApi;

namespace TordaLor.Native;

internal sealed class WindowHandleProvider : IWindowHandleProvider
{
    public IWindowHandle GetByWindowHandle(IntPtr hWnd)
    {
        return new WindowHandle(hWnd);
    }
}
