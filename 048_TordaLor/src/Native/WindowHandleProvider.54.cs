/*
 * Wraps a raw native window handle in a fresh WindowHandle object on each call, without caching
 * earlier wrappers.
 */
using System;
using System.Collections.Concurrent;
using TordaLor.Prism;

namespace TordaLor.Native;

internal sealed class WindowHandleProvider : IWindowHandleProvider
{
    public IWindowHandle GetByWindowHandle(IntPtr handle)
    {
        return new WindowHandle(handle);
    }
}
