/*
 * Wraps a raw window identifier in a new WindowHandle on each call.
 */
using System;
using PInvoke;

namespace TordaLor.Native
{
    internal sealed class WindowHandleProvider : IWindowHandleProvider
    {
        public IWindowHandle GetByWindowHandle(IntPtr windowId)
        {
            return new WindowHandle(windowId);
        }
    }
}
