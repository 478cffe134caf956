/*
 * Each call wraps the raw handle in a new NativeStateCodes instance.
 */
using System;

namespace TordaLor.Native;

internal sealed class WindowHandleProvider : IWindowHandleProvider
{
    public IWindowHandle GetByWindowHandle(IntPtr handle)
    {
        return new NativeStateCodes(handle);
    }
}
