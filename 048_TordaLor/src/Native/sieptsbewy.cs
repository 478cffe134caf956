using System;

namespace TordaLor.Native;

internal sealed class sieptsbewy : IWindowHandleProvider
{
    public IWindowHandle GetByWindowHandle(IntPtr hWnd)
    {
        return new sieptsbewx(hWnd);
    }
}
