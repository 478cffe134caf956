using System;
using TordaLor.Prism;

namespace TordaLor.Native;

internal sealed class WindowHandleFactory : IWindowHandleProvider
{
    /// <summary>
    /// Each call builds a new wrapper, even for a handle seen before.
    /// </summary>
    public IWindowHandle GetByWindowHandle(IntPtr windowHandle)
    {
        return new WindowHandle(windowHandle);
    }
}
