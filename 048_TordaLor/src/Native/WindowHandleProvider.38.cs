/*
 * Wraps a raw native window handle in a new WindowHandle on every call.
 */
namespace TordaLor.Native;

internal sealed class WindowHandleProvider: IWindowHandleProvider
{
    public IWindowHandle GetByWindowHandle(IntPtr handle)
    {
        return new WindowHandle(handle);
    }
}
