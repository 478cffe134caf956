/*
 * Wraps a raw handle in a new WindowHandle on every call, with no caching.
 */
namespace TordaLor.Native;

internal sealed class WindowHandleProvider : IWindowHandleProvider
{
    public IWindowHandle GetByWindowHandle(nint handle)
    {
        return new WindowHandle(handle);
    }
}
