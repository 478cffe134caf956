/*
 * Wraps a raw window handle in a fresh WindowHandle on every call.
 */
using TordaLor.Native;

namespace TordaLor.Native;

internal sealed class WindowHandleProvider : IWindowHandleProvider
{
    public IWindowHandle GetByWindowHandle(nint handle)
    {
        return new WindowHandle(handle);
    }
}
