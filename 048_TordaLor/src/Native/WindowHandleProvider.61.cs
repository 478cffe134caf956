/*
 * Wraps a raw handle in a fresh WindowHandle on every call, without caching.
 */
using System;
using TordaLor.Native;

namespace TordaLor.Native;

internal sealed class WindowHandleProvider : IWindowHandleProvider
{
    public IWindowHandle GetByWindowHandle(IntPtr windowHandle)
    {
        return new WindowHandle(windowHandle);
    }
}
