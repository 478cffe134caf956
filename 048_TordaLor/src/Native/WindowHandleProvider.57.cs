/*
 * Wraps a raw native window handle in a new WindowHandle on every call, with no caching or
 * validation.
 */
using System;
using JetBrains.Annotations;
using TordaLor.Modularity;

namespace TordaLor.Native
{
    [UsedImplicitly]
    internal sealed class WindowHandleProvider : IWindowHandleProvider
    {
        public IWindowHandle GetByWindowHandle(IntPtr windowHandle)
        {
            return new WindowHandle(windowHandle);
        }
    }
}
