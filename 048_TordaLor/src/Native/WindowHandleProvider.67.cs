/*
 * Each call wraps the given native handle in a new WindowHandle.
 */
namespace TordaLor.Native;

internal sealed class WindowHandleProvider : IWindowHandleProvider
{
    public IWindowHandle GetByWindowHandle(IntPtr nativeHandle)
    {
        return new WindowHandle(nativeHandle);
    }
}
