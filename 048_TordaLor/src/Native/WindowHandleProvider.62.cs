/*
 * Creates a fresh handle object around each raw native window handle.
 */
namespace TordaLor.Native
{
    internal sealed class WindowHandleProvider : IWindowHandleProvider
    {
        public IWindowHandle GetByWindowHandle(nint windowHandle)
        {
            return new WindowHandle(windowHandle);
        }
    }
}
