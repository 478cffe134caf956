/*
 * Wraps a raw window handle in a new WindowHandle object on each call, without caching.
 */
using System;
using TordaLor.Native;

namespace TordaLor.Native;

sealed internal class WindowHandleProvider : IWindowHandleProvider
{
    public IWindowHandle GetByWindowHandle(IntPtr windowHandle)
    {
        return new WindowHandle(windowHandle);
    }
}
