// Stand-in for WindowsHook (not served): keyboard and mouse event data as a hook reports it; setting
// Handled stops the input from reaching other applications.
using System.Windows.Forms;

namespace WindowsHook;

public class KeyEventArgsExt : KeyEventArgs
{
    public KeyEventArgsExt(Keys keyData, int timestamp, bool isKeyDown, bool isKeyUp, bool isInjected)
        : base(keyData)
    {
        Timestamp = timestamp;
        IsKeyDown = isKeyDown;
        IsKeyUp = isKeyUp;
        IsInjected = isInjected;
    }

    public int Timestamp { get; }

    public bool IsKeyDown { get; }

    public bool IsKeyUp { get; }

    /// <summary>
    /// True when the input was sent by a program (SendInput) rather than by a device.
    /// </summary>
    public bool IsInjected { get; }
}

public class MouseEventExtArgs : MouseEventArgs
{
    public MouseEventExtArgs(MouseButtons buttons, int clicks, int x, int y, int delta, int timestamp, bool isMouseButtonDown, bool isMouseButtonUp, bool isInjected)
        : base(buttons, clicks, x, y, delta)
    {
        Timestamp = timestamp;
        IsMouseButtonDown = isMouseButtonDown;
        IsMouseButtonUp = isMouseButtonUp;
        IsInjected = isInjected;
    }

    public bool Handled { get; set; }

    public int Timestamp { get; }

    public bool IsMouseButtonDown { get; }

    public bool IsMouseButtonUp { get; }

    public bool IsInjected { get; }
}
