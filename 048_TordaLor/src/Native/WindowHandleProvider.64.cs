/*
 * Wraps a raw native window handle in a new NativeWindowHandle on every call.
 */
using TordaLor.Prism;

namespace TordaLor.Native;

internal sealed class WindowHandleProvider : IWindowHandleProvider
{
    public IWindowHandle GetByWindowHandle(global::System.IntPtr windowHandle)
    {
        return new NativeWindowHandle(windowHandle);
    }
}
