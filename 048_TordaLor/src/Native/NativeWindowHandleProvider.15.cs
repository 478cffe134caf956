/*
 * Wraps a raw window handle in a new NativeWindowHandle on every call, without caching.
 */
namespace TordaLor.Native;

internal sealed class NativeWindowHandleProvider : IWindowHandleProvider
{
    public IWindowHandle GetByWindowHandle(IntPtr handle)
    {
        return new NativeWindowHandle(handle);
    }
}
