/*
 * Wraps a raw window handle in a fresh WindowHandle on each call.
 */
namespace TordaLor.Native;

using System;

internal sealed class WindowHandleProvider : IWindowHandleProvider
{
    public IWindowHandle GetByWindowHandle(IntPtr hWnd)
    {
        return new WindowHandle(hWnd);
    }
}
