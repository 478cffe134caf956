/*
 * Wraps a raw window handle in a new WindowHandle on every call, with no caching.
 */
using System;
using System.Runtime.CompilerServices;

namespace TordaLor.Native
{
    internal sealed class WindowHandleProvider : IWindowHandleProvider
    {
        public IWindowHandle GetByWindowHandle(IntPtr handle)
        {
            return new WindowHandle(handle);
        }
    }
}
