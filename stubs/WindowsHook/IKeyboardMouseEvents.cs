// Stand-in for WindowsHook (not served): the keyboard and mouse events one installed hook raises;
// disposing it removes the hook.
using System;
using System.Windows.Forms;

namespace WindowsHook;

public interface IKeyboardMouseEvents : IDisposable
{
    event KeyEventHandler KeyDown;

    event KeyEventHandler KeyUp;

    event EventHandler<MouseEventExtArgs> MouseDownExt;

    event EventHandler<MouseEventExtArgs> MouseUpExt;

    event EventHandler<MouseEventExtArgs> MouseWheelExt;
}
