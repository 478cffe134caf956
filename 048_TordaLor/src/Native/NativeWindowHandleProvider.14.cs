/*
 * Wraps a raw window handle in a new NativeWindowHandle on each request.
 */
using System;

namespace TordaLor.Native;

internal sealed class NativeWindowHandleProvider : IWindowHandleProvider
{
    public IWindowHandle GetByWindowHandle(IntPtr windowHandle)
    {
        return new NativeWindowHandle(windowHandle);
    }
}
