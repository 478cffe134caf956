/*
 * Wraps a raw native window handle in a new WindowHandle object on every call.
 */
using PInvoke;
using TordaLor.Scaffolding;
using System;

namespace TordaLor.Native;

internal sealed class WindowHandleProvider : IWindowHandleProvider
{
    public IWindowHandle GetByWindowHandle(nint windowHandle)
    {
        return new WindowHandle(windowHandle);
    }
}
