/*
 * Wraps a raw window handle in a new NativeWindowHandle each call.
 */
namespace TordaLor.Native;

internal sealed class WindowHandleProvider : IWindowHandleProvider
{
    public IWindowHandle GetByWindowHandle(nint windowHandle)
    {
        return new NativeWindowHandle(windowHandle);
    }
}
