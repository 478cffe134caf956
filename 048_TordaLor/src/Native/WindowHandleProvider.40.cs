/*
 * Wraps a raw native window handle in a new WindowHandle on each call.
 */
using System;
using TordaLor.Native;
using PInvoke;

namespace TordaLor.Native;

internal sealed class WindowHandleProvider : IWindowHandleProvider
{
    public IWindowHandle GetByWindowHandle(IntPtr value) => new WindowHandle(value);
}
