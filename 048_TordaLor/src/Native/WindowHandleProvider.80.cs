using System;

namespace TordaLor.Native;

/// <summary>
/// Creates a new WindowHandle wrapper per call; handles are not cached or shared.
/// </summary>
internal sealed class WindowHandleProvider : IWindowHandleProvider
{
    public IWindowHandle GetByWindowHandle(IntPtr windowHandle)
    {
        return new WindowHandle(windowHandle);
    }
}
