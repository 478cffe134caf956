// Stand-in for WindowsHook (not served): installs the keyboard and mouse hooks through the real user32.dll
// functions (SetWindowsHookEx): global low-level hooks (all input of the session) or hooks on the calling
// thread (input of this application). The installing thread must pump messages; Windows only.
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace WindowsHook;

public static class Hook
{
    /// <summary>
    /// Low-level hooks that see the keyboard and mouse input of every application.
    /// </summary>
    public static IKeyboardMouseEvents GlobalEvents() => new HookEvents(global: true);

    /// <summary>
    /// Hooks that see the keyboard and mouse input of the calling thread (this application's windows).
    /// </summary>
    public static IKeyboardMouseEvents AppEvents() => new HookEvents(global: false);
}

internal sealed class HookEvents : IKeyboardMouseEvents
{
    private const int WH_KEYBOARD = 2;
    private const int WH_MOUSE = 7;
    private const int WH_KEYBOARD_LL = 13;
    private const int WH_MOUSE_LL = 14;
    private const int HC_ACTION = 0;
    private const int WM_KEYDOWN = 0x0100;
    private const int WM_KEYUP = 0x0101;
    private const int WM_SYSKEYDOWN = 0x0104;
    private const int WM_SYSKEYUP = 0x0105;
    private const int WM_LBUTTONDOWN = 0x0201;
    private const int WM_LBUTTONUP = 0x0202;
    private const int WM_RBUTTONDOWN = 0x0204;
    private const int WM_RBUTTONUP = 0x0205;
    private const int WM_MBUTTONDOWN = 0x0207;
    private const int WM_MBUTTONUP = 0x0208;
    private const int WM_MOUSEWHEEL = 0x020A;
    private const int WM_XBUTTONDOWN = 0x020B;
    private const int WM_XBUTTONUP = 0x020C;
    private const int LLKHF_INJECTED = 0x10;
    private const int LLMHF_INJECTED = 0x01;
    private const int VK_SHIFT = 0x10;
    private const int VK_CONTROL = 0x11;
    private const int VK_MENU = 0x12;

    private readonly bool global;
    // The delegates are kept in fields so the collector does not take them while the hooks hold them.
    private readonly HookProc keyboardProc;
    private readonly HookProc mouseProc;
    private IntPtr keyboardHook;
    private IntPtr mouseHook;

    public HookEvents(bool global)
    {
        this.global = global;
        keyboardProc = KeyboardHookProc;
        mouseProc = MouseHookProc;
        var module = global ? GetModuleHandle(null) : IntPtr.Zero;
        var threadId = global ? 0 : GetCurrentThreadId();
        keyboardHook = SetWindowsHookEx(global ? WH_KEYBOARD_LL : WH_KEYBOARD, keyboardProc, module, threadId);
        if (keyboardHook == IntPtr.Zero)
        {
            throw new Win32Exception(Marshal.GetLastWin32Error());
        }

        mouseHook = SetWindowsHookEx(global ? WH_MOUSE_LL : WH_MOUSE, mouseProc, module, threadId);
        if (mouseHook == IntPtr.Zero)
        {
            var error = Marshal.GetLastWin32Error();
            Dispose();
            throw new Win32Exception(error);
        }
    }

    public event KeyEventHandler KeyDown;

    public event KeyEventHandler KeyUp;

    public event EventHandler<MouseEventExtArgs> MouseDownExt;

    public event EventHandler<MouseEventExtArgs> MouseUpExt;

    public event EventHandler<MouseEventExtArgs> MouseWheelExt;

    public void Dispose()
    {
        if (keyboardHook != IntPtr.Zero)
        {
            UnhookWindowsHookEx(keyboardHook);
            keyboardHook = IntPtr.Zero;
        }

        if (mouseHook != IntPtr.Zero)
        {
            UnhookWindowsHookEx(mouseHook);
            mouseHook = IntPtr.Zero;
        }
    }

    public override string ToString() => $"{(global ? "Global" : "Application")} hooks (keyboard {keyboardHook}, mouse {mouseHook})";

    private IntPtr KeyboardHookProc(int code, IntPtr wParam, IntPtr lParam)
    {
        if (code != HC_ACTION)
        {
            return CallNextHookEx(IntPtr.Zero, code, wParam, lParam);
        }

        int virtualKey;
        bool isKeyDown;
        int timestamp;
        bool isInjected;
        if (global)
        {
            var data = Marshal.PtrToStructure<KBDLLHOOKSTRUCT>(lParam);
            var message = wParam.ToInt32();
            virtualKey = data.vkCode;
            isKeyDown = message is WM_KEYDOWN or WM_SYSKEYDOWN;
            if (!isKeyDown && message is not (WM_KEYUP or WM_SYSKEYUP))
            {
                return CallNextHookEx(IntPtr.Zero, code, wParam, lParam);
            }

            timestamp = data.time;
            isInjected = (data.flags & LLKHF_INJECTED) != 0;
        }
        else
        {
            // Thread hooks: wParam is the virtual key, bit 31 of lParam is set when the key goes up.
            virtualKey = wParam.ToInt32();
            isKeyDown = (lParam.ToInt64() & 0x80000000) == 0;
            timestamp = Environment.TickCount;
            isInjected = false;
        }

        var args = new KeyEventArgsExt((Keys) virtualKey | ModifierKeys(), timestamp, isKeyDown, !isKeyDown, isInjected);
        (isKeyDown ? KeyDown : KeyUp)?.Invoke(this, args);
        return args.Handled || args.SuppressKeyPress ? 1 : CallNextHookEx(IntPtr.Zero, code, wParam, lParam);
    }

    private IntPtr MouseHookProc(int code, IntPtr wParam, IntPtr lParam)
    {
        if (code != HC_ACTION)
        {
            return CallNextHookEx(IntPtr.Zero, code, wParam, lParam);
        }

        var message = wParam.ToInt32();
        POINT point;
        int mouseData;
        int timestamp;
        bool isInjected;
        if (global)
        {
            var data = Marshal.PtrToStructure<MSLLHOOKSTRUCT>(lParam);
            point = data.pt;
            mouseData = data.mouseData;
            timestamp = data.time;
            isInjected = (data.flags & LLMHF_INJECTED) != 0;
        }
        else
        {
            var data = Marshal.PtrToStructure<MOUSEHOOKSTRUCTEX>(lParam);
            point = data.pt;
            mouseData = data.mouseData;
            timestamp = Environment.TickCount;
            isInjected = false;
        }

        var xButton = (mouseData >> 16) == 2 ? MouseButtons.XButton2 : MouseButtons.XButton1;
        var (button, isDown, isUp) = message switch
        {
            WM_LBUTTONDOWN => (MouseButtons.Left, true, false),
            WM_LBUTTONUP => (MouseButtons.Left, false, true),
            WM_RBUTTONDOWN => (MouseButtons.Right, true, false),
            WM_RBUTTONUP => (MouseButtons.Right, false, true),
            WM_MBUTTONDOWN => (MouseButtons.Middle, true, false),
            WM_MBUTTONUP => (MouseButtons.Middle, false, true),
            WM_XBUTTONDOWN => (xButton, true, false),
            WM_XBUTTONUP => (xButton, false, true),
            _ => (MouseButtons.None, false, false)
        };
        var delta = message == WM_MOUSEWHEEL ? (short) (mouseData >> 16) : 0;
        if (!isDown && !isUp && message != WM_MOUSEWHEEL)
        {
            return CallNextHookEx(IntPtr.Zero, code, wParam, lParam);
        }

        var args = new MouseEventExtArgs(button, isDown || isUp ? 1 : 0, point.x, point.y, delta, timestamp, isDown, isUp, isInjected);
        var handler = message == WM_MOUSEWHEEL ? MouseWheelExt : isDown ? MouseDownExt : MouseUpExt;
        handler?.Invoke(this, args);
        return args.Handled ? 1 : CallNextHookEx(IntPtr.Zero, code, wParam, lParam);
    }

    private static Keys ModifierKeys()
    {
        var modifiers = Keys.None;
        modifiers |= (GetKeyState(VK_SHIFT) & 0x8000) != 0 ? Keys.Shift : Keys.None;
        modifiers |= (GetKeyState(VK_CONTROL) & 0x8000) != 0 ? Keys.Control : Keys.None;
        modifiers |= (GetKeyState(VK_MENU) & 0x8000) != 0 ? Keys.Alt : Keys.None;
        return modifiers;
    }

    private delegate IntPtr HookProc(int code, IntPtr wParam, IntPtr lParam);

    [StructLayout(LayoutKind.Sequential)]
    private struct POINT
    {
        public int x;
        public int y;
    }

    [StructLayout(LayoutKind.Sequential)]
    private struct KBDLLHOOKSTRUCT
    {
        public int vkCode;
        public int scanCode;
        public int flags;
        public int time;
        public IntPtr dwExtraInfo;
    }

    [StructLayout(LayoutKind.Sequential)]
    private struct MSLLHOOKSTRUCT
    {
        public POINT pt;
        public int mouseData;
        public int flags;
        public int time;
        public IntPtr dwExtraInfo;
    }

    [StructLayout(LayoutKind.Sequential)]
    private struct MOUSEHOOKSTRUCTEX
    {
        public POINT pt;
        public IntPtr hwnd;
        public int wHitTestCode;
        public IntPtr dwExtraInfo;
        public int mouseData;
    }

    [DllImport("user32.dll", SetLastError = true)]
    private static extern IntPtr SetWindowsHookEx(int idHook, HookProc lpfn, IntPtr hMod, int dwThreadId);

    [DllImport("user32.dll", SetLastError = true)]
    private static extern bool UnhookWindowsHookEx(IntPtr hhk);

    [DllImport("user32.dll")]
    private static extern IntPtr CallNextHookEx(IntPtr hhk, int nCode, IntPtr wParam, IntPtr lParam);

    [DllImport("user32.dll")]
    private static extern short GetKeyState(int nVirtKey);

    [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
    private static extern IntPtr GetModuleHandle(string lpModuleName);

    [DllImport("kernel32.dll")]
    private static extern int GetCurrentThreadId();
}
