/*
 * Wraps a raw window handle in a new WindowHandle on each call, with no caching.
 */
using PInvoke;

namespace TordaLor.Native;

internal sealed class WrappingWindowHandleProvider : IWindowHandleProvider
{
public IWindowHandle GetByWindowHandle(nint windowHandle)
{
return new WindowHandle(windowHandle);
}

}
