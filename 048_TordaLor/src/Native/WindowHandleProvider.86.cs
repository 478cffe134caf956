/*
 * Wraps a raw window handle in a new handle object on each call, without caching.
 */
using System;

namespace TordaLor.Native;

internal sealed class WindowHandleProvider : IWindowHandleProvider
{
  public IWindowHandle GetByWindowHandle(IntPtr handle)
  {
    return new WindowHandle(handle);
  }
}
