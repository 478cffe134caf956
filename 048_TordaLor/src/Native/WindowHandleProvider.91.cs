/*
 * Wraps a raw window handle in a new WindowHandle on every call, with no caching or lookup.
 */
using System;
using System.Collections.Concurrent;
using TordaLor.Native;

namespace TordaLor.Native;

internal sealed class WindowHandleProvider : IWindowHandleProvider
{
    public IWindowHandle GetByWindowHandle(IntPtr handle)
    {
        return new WindowHandle(handle);
    }
}
