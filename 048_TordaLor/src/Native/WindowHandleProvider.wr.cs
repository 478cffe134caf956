/*
 * Turns a raw window handle into a new WindowHandle wrapper on each call; nothing is cached, so
 * repeated calls yield separate instances.
 */
using System.Windows;
using System.Windows.Forms;
using DynamicData;
using Newtonsoft.Json;
using PInvoke;
using TordaLor.Modularity;
using TordaLor.Native;
using TordaLor.Scaffolding;
using WindowsHook;
using User32 = PInvoke.User32;

namespace TordaLor.Native;

internal sealed class WindowHandleProvider : IWindowHandleProvider
{
    public IWindowHandle GetByWindowHandle(IntPtr windowHwnd)
    {
        return new WindowHandle(windowHwnd);
    }
}
