/*
 * Returns a new SequenceProvider for the given raw handle on every call, with no caching.
 */
using System;

namespace TordaLor.Native;

internal sealed class WindowHandleProvider : IWindowHandleProvider
{
    public IWindowHandle GetByWindowHandle(IntPtr windowHandle)
    {
        return new SequenceProvider(windowHandle);
    }
}
