/*
 * Wraps a raw window handle in a new NativeCalls object on every call.
 */
namespace TordaLor.Native
{
    using System;
    
    internal sealed class WindowHandleProvider : IWindowHandleProvider
    {
        public IWindowHandle GetByWindowHandle(IntPtr handle)
        {
            return new NativeCalls(handle);
        }
    }
}
