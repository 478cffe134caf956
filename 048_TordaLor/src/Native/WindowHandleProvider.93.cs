/*
 * Wraps each raw handle value in a new NativeWindowHandle, without caching.
 */
namespace TordaLor.Native;

internal sealed class WindowHandleProvider : IWindowHandleProvider
{
    public IWindowHandle GetByWindowHandle(nint windowHandle)
    {
        return new NativeWindowHandle(windowHandle);
    }
}
