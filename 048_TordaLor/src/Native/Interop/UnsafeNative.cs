using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Text;
using PInvoke;

namespace TordaLor.Native;

/// <summary>
/// Thin wrappers over the Win32 calls the window handles, trackers and screenshot providers need.
/// Failures of calls that must succeed surface as Win32Exception.
/// </summary>
public static class UnsafeNative
{
    private const int ProcessQueryLimitedInformation = 0x1000;
    private const int ProcessCommandLineInformation = 60;
    private const int DwmwaExtendedFrameBounds = 9;
    private const int WmGetIcon = 0x007F;
    private const int IconSmall2 = 2;
    private const int GclpHiconSm = -34;

    public static IntPtr GetForegroundWindow()
    {
        return User32.GetForegroundWindow();
    }

    public static bool SetForegroundWindow(IntPtr hwnd)
    {
        return User32.SetForegroundWindow(hwnd);
    }

    public static string GetWindowTitle(IntPtr hwnd)
    {
        var length = User32.GetWindowTextLength(hwnd);
        if (length <= 0)
        {
            return string.Empty;
        }

        var buffer = new StringBuilder(length + 1);
        User32.GetWindowText(hwnd, buffer, buffer.Capacity);
        return buffer.ToString();
    }

    public static string GetWindowClass(IntPtr hwnd)
    {
        // 256 is the longest class name RegisterClass accepts.
        var buffer = new StringBuilder(256);
        return User32.GetClassName(hwnd, buffer, buffer.Capacity) > 0 ? buffer.ToString() : string.Empty;
    }

    public static int GetProcessIdByWindowHandle(IntPtr hwnd)
    {
        User32.GetWindowThreadProcessId(hwnd, out var processId);
        return processId;
    }

    public static Rectangle GetWindowRect(IntPtr hwnd)
    {
        if (!User32.GetWindowRect(hwnd, out var rect))
        {
            throw new Win32Exception(Marshal.GetLastWin32Error());
        }

        return ToRectangle(rect);
    }

    /// <summary>
    /// The client area in screen coordinates.
    /// </summary>
    public static Rectangle GetClientRect(IntPtr hwnd)
    {
        if (!User32.GetClientRect(hwnd, out var rect))
        {
            throw new Win32Exception(Marshal.GetLastWin32Error());
        }

        var topLeft = new POINT { x = rect.left, y = rect.top };
        User32.ClientToScreen(hwnd, ref topLeft);
        return new Rectangle(topLeft.x, topLeft.y, rect.right - rect.left, rect.bottom - rect.top);
    }

    /// <summary>
    /// The visible frame as DWM draws it, without the invisible resize borders; falls back to the
    /// window rectangle where DWM cannot tell.
    /// </summary>
    public static Rectangle DwmGetWindowFrameBounds(IntPtr hwnd)
    {
        return DwmGetWindowAttribute(hwnd, DwmwaExtendedFrameBounds, out RECT rect, Marshal.SizeOf<RECT>()) == 0
            ? ToRectangle(rect)
            : GetWindowRect(hwnd);
    }

    /// <summary>
    /// The window rectangle, or null when the window is gone or cannot be queried.
    /// </summary>
    public static Rectangle? RetrieveWindowRectangle(IntPtr hwnd)
    {
        return hwnd != IntPtr.Zero && User32.GetWindowRect(hwnd, out var rect) ? ToRectangle(rect) : null;
    }

    public static Icon ExtractIcon(IntPtr hwnd)
    {
        var iconHandle = User32.SendMessage(hwnd, WmGetIcon, new IntPtr(IconSmall2), IntPtr.Zero);
        if (iconHandle == IntPtr.Zero)
        {
            iconHandle = User32.GetClassLongPtr(hwnd, GclpHiconSm);
        }

        return iconHandle == IntPtr.Zero ? null : Icon.FromHandle(iconHandle);
    }

    public static string QueryFullProcessImageName(int processId)
    {
        using var process = OpenProcessForQuery(processId);
        var buffer = new StringBuilder(1024);
        var size = buffer.Capacity;
        if (!QueryFullProcessImageName(process, 0, buffer, ref size))
        {
            throw new Win32Exception(Marshal.GetLastWin32Error());
        }

        return buffer.ToString(0, size);
    }

    /// <summary>
    /// The command line another process was started with.
    /// </summary>
    public static string GetCommandLine(int processId)
    {
        using var process = OpenProcessForQuery(processId);
        var status = NtQueryInformationProcess(process, ProcessCommandLineInformation, IntPtr.Zero, 0, out var length);
        if (length <= 0)
        {
            throw new Win32Exception($"Failed to query command line length of process {processId}, status: 0x{status:X8}");
        }

        var buffer = Marshal.AllocHGlobal(length);
        try
        {
            status = NtQueryInformationProcess(process, ProcessCommandLineInformation, buffer, length, out _);
            if (status != 0)
            {
                throw new Win32Exception($"Failed to query command line of process {processId}, status: 0x{status:X8}");
            }

            // The buffer starts with a UNICODE_STRING: byte length, capacity, then the text pointer.
            var commandLine = Marshal.PtrToStructure<UnicodeString>(buffer);
            return Marshal.PtrToStringUni(commandLine.Buffer, commandLine.Length / 2);
        }
        finally
        {
            Marshal.FreeHGlobal(buffer);
        }
    }

    /// <summary>
    /// Splits a command line the way the C runtime does; the first item is the program.
    /// </summary>
    public static string[] CommandLineToArgvW(string commandLine)
    {
        var argv = CommandLineToArgvW(commandLine, out var count);
        if (argv == IntPtr.Zero)
        {
            throw new Win32Exception(Marshal.GetLastWin32Error());
        }

        try
        {
            var result = new string[count];
            for (var i = 0; i < count; i++)
            {
                result[i] = Marshal.PtrToStringUni(Marshal.ReadIntPtr(argv, i * IntPtr.Size));
            }

            return result;
        }
        finally
        {
            LocalFree(argv);
        }
    }

    public static void GetProcessTimes(int processId, out DateTime creationTime, out DateTime exitTime, out TimeSpan kernelTime, out TimeSpan userTime)
    {
        using var process = OpenProcessForQuery(processId);
        if (!GetProcessTimes(process, out var creation, out var exit, out var kernel, out var user))
        {
            throw new Win32Exception(Marshal.GetLastWin32Error());
        }

        creationTime = DateTime.FromFileTime(creation);
        exitTime = exit == 0 ? default : DateTime.FromFileTime(exit);
        kernelTime = TimeSpan.FromTicks(kernel);
        userTime = TimeSpan.FromTicks(user);
    }

    public static Bitmap GetDesktopImageViaCopyFromScreen(Rectangle region)
    {
        var bitmap = new Bitmap(region.Width, region.Height);
        using var graphics = Graphics.FromImage(bitmap);
        graphics.CopyFromScreen(region.Location, System.Drawing.Point.Empty, region.Size);
        return bitmap;
    }

    /// <summary>
    /// Copies the window's area from the screen; an empty region means the whole window, otherwise
    /// the region is relative to the window's top-left corner.
    /// </summary>
    public static Bitmap GetWindowImageViaCopyFromScreen(IntPtr hwnd, Rectangle region)
    {
        var windowRect = GetWindowRect(hwnd);
        var captureRect = region.IsEmpty
            ? windowRect
            : new Rectangle(windowRect.X + region.X, windowRect.Y + region.Y, region.Width, region.Height);
        return GetDesktopImageViaCopyFromScreen(captureRect);
    }

    private static Rectangle ToRectangle(RECT rect)
    {
        return Rectangle.FromLTRB(rect.left, rect.top, rect.right, rect.bottom);
    }

    private static SafeProcessHandle OpenProcessForQuery(int processId)
    {
        var handle = OpenProcess(ProcessQueryLimitedInformation, false, processId);
        if (handle.IsInvalid)
        {
            throw new Win32Exception(Marshal.GetLastWin32Error());
        }

        return handle;
    }

    [StructLayout(LayoutKind.Sequential)]
    private struct UnicodeString
    {
        public ushort Length;
        public ushort MaximumLength;
        public IntPtr Buffer;
    }

    private sealed class SafeProcessHandle : SafeHandle
    {
        public SafeProcessHandle()
            : base(IntPtr.Zero, true)
        {
        }

        public override bool IsInvalid => handle == IntPtr.Zero;

        protected override bool ReleaseHandle()
        {
            return CloseHandle(handle);
        }
    }

    [DllImport("kernel32.dll", SetLastError = true)]
    private static extern SafeProcessHandle OpenProcess(int desiredAccess, bool inheritHandle, int processId);

    [DllImport("kernel32.dll", SetLastError = true)]
    private static extern bool CloseHandle(IntPtr handle);

    [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Unicode, EntryPoint = "QueryFullProcessImageNameW")]
    private static extern bool QueryFullProcessImageName(SafeProcessHandle process, int flags, StringBuilder exeName, ref int size);

    [DllImport("kernel32.dll", SetLastError = true)]
    private static extern bool GetProcessTimes(SafeProcessHandle process, out long creationTime, out long exitTime, out long kernelTime, out long userTime);

    [DllImport("kernel32.dll")]
    private static extern IntPtr LocalFree(IntPtr memory);

    [DllImport("shell32.dll", SetLastError = true, CharSet = CharSet.Unicode, EntryPoint = "CommandLineToArgvW")]
    private static extern IntPtr CommandLineToArgvW(string commandLine, out int argumentCount);

    [DllImport("ntdll.dll")]
    private static extern int NtQueryInformationProcess(SafeProcessHandle process, int informationClass, IntPtr information, int informationLength, out int returnLength);

    [DllImport("dwmapi.dll")]
    private static extern int DwmGetWindowAttribute(IntPtr hwnd, int attribute, out RECT value, int size);
}
