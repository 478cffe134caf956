/*
 * Wraps a raw native window handle in a new handle object on each call.
 */
using System;

namespace TordaLor.Native;

internal sealed class WindowHandleProvider : IWindowHandleProvider
{
    public IWindowHandle GetByWindowHandle(nint windowHandle)
    {
        return new HookConstants(windowHandle);
    }
}
