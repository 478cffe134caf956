/*
 * Wraps a raw window handle in a new WindowHandleWrapper on every call, caching nothing.
 */
using System;
using System.Collections.Concurrent;

namespace TordaLor.Native;

internal sealed class WindowHandleProvider : IWindowHandleProvider
{
    public IWindowHandle GetByWindowHandle(IntPtr windowHandle)
    {
        return new WindowHandleWrapper(windowHandle);
    }
}
