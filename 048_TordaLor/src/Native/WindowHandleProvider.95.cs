/*
 * Wraps a raw window handle in a new WindowHandle on every call, with no caching or checks.
 */
using System;
using Microsoft.Extensions.DependencyInjection;
using PInvoke;
using TordaLor.Prism;

namespace TordaLor.Native;

internal sealed class WindowHandleProvider : IWindowHandleProvider
{
    public IWindowHandle GetByWindowHandle(IntPtr handle)
    {
        return new WindowHandle(handle);
    }
}
