/*
 * Wraps a raw window handle in a new WindowHandle object on every call, without caching.
 */
using System;
using System.Collections.Concurrent;
using System.Runtime.CompilerServices;

namespace TordaLor.Native;

internal sealed class NativeWindowHandleProvider : IWindowHandleProvider
{
    public IWindowHandle GetByWindowHandle(IntPtr windowHandle)
    {
        return new WindowHandle(windowHandle);
    }
}
