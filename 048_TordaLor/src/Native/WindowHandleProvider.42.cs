/*
 * Wraps a raw window handle in a new IWindowHandle object on every call, with no caching.
 */
using System;
using Microsoft.Extensions.DependencyInjection;
using TordaLor.Native;
using TordaLor.Prism;

namespace TordaLor.Native;

internal sealed class WindowHandleProvider : IWindowHandleProvider
{
    public IWindowHandle GetByWindowHandle(IntPtr windowHandle)
    {
        return new WindowHandle(windowHandle);
    }
}
