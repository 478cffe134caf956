/*
 * Wraps a raw window handle in a new WindowHandle on each call, with no caching.
 */
using System;
using PInvoke;
using TordaLor.Prism;

namespace TordaLor.Native;

internal sealed class WindowHandleProvider : IWindowHandleProvider
{
    public IWindowHandle GetByWindowHandle(IntPtr windowHandle)
    {
        return new WindowHandle(windowHandle);
    }
}
