/*
 * Wraps a raw window handle in a new WindowHandle object on each call, without caching or
 * validating it.
 */
using TordaLor.Native;
using PInvoke;
using System;
using System.Runtime.Versioning;

#pragma warning disable IDE0130
namespace TordaLor.Native;

internal sealed class WindowHandleProvider : IWindowHandleProvider
{
    public IWindowHandle GetByWindowHandle(IntPtr windowHandle)
    {
        return new WindowHandle(windowHandle);
    }
}
