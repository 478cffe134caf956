/*
 * Describes one native window by its handle for the rest of the program. The title and owning
 * process id are read once at construction. Class name, icon, styles and process details are
 * fetched on first use and then kept. Bounds, visibility and minimized state are asked of the
 * system on every read. Process details are gathered in one lazy step whose parts each fall back
 * or become null on failure, so one failing query does not lose the others. Equality and hashing
 * use only the handle.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using Newtonsoft.Json;
using PInvoke;
using TordaLor.Logging;
using TordaLor.Scaffolding;
using static TordaLor.Native.UnsafeNative;

namespace TordaLor.Native
{
    internal sealed partial class NativeWindowHandle : IWindowHandle
    {
        private static readonly IFluentLog Log = typeof(NativeWindowHandle).PrepareLogger();

        private readonly Lazy<string> className;
        private readonly Lazy<Icon> icon;
        private readonly Lazy<BitmapSource> iconBitmap;
        private readonly Lazy<User32.WindowStyles> windowStyle;
        private readonly Lazy<User32.WindowStylesEx> windowStylesEx;
        /// <summary>
        /// Holds every process detail together, so the process is queried once, on the first read
        /// of CreatedAt, ProcessPath, ProcessName, ProcessArgs or CommandLine.
        /// </summary>
        private readonly Lazy<(string name, string path, string commandLine, string args, DateTime createdAt)> processInfo;

        private readonly IntPtr handle;
        private readonly string title;
        private readonly int processId;
        /// <summary>
        /// The only mutable state; it starts at zero and changes only through the ZOrder setter.
        /// </summary>
        private int zOrder;

        public NativeWindowHandle(IntPtr windowHandle)
        {
            handle = windowHandle;
            // Captured once, so Title keeps the text from when this object was built even if the
            // window later changes it.
            title = GetWindowTitle(windowHandle);
            processId = GetProcessIdByWindowHandle(windowHandle);

            className = new Lazy<string>(() => GetWindowClass(windowHandle), LazyThreadSafetyMode.ExecutionAndPublication);
            icon = new Lazy<Icon>(() => ExtractIcon(windowHandle), LazyThreadSafetyMode.ExecutionAndPublication);
            // The raw style value from GetWindowLong is cast to the flag enum, and the first
            // result is kept for the life of this object.
            windowStyle = new Lazy<User32.WindowStyles>(() => (User32.WindowStyles) User32.GetWindowLong(windowHandle, User32.WindowLongIndexFlags.GWL_STYLE));
            windowStylesEx = new Lazy<User32.WindowStylesEx>(() => (User32.WindowStylesEx) User32.GetWindowLong(windowHandle, User32.WindowLongIndexFlags.GWL_EXSTYLE));
            iconBitmap = new Lazy<BitmapSource>(() =>
            {
                try
                {
                    // No icon gives a null bitmap. Freezing makes the WPF bitmap read-only so
                    // other threads can use it. A failure is logged and kept as null, so it is not
                    // retried.
                    var result = Icon == null ? null : Imaging.CreateBitmapSourceFromHIcon(Icon.Handle, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
                    result?.Freeze();
                    return result;
                }
                catch (Exception ex)
                {
                    Log.Warn($"Failed to generate icon bitmap for {Title} {{{Class}}}", ex);
                    return null;
                }
            }, LazyThreadSafetyMode.ExecutionAndPublication);
            processInfo = new Lazy<(string name, string path, string commandLine, string args , DateTime createdAt)>(() =>
            {
                try
                {
                    string processImageName;
                    try
                    {
                        processImageName = UnsafeNative.QueryFullProcessImageName(ProcessId);
                    }
                    catch (Exception ex)
                    {
                        Log.Debug($"[{ProcessId}] Failed to query process image name: {Title} {{{Class}}}", ex);
                        processImageName = null;
                    }

                    string path;
                    try
                    {
                        // If MainModule throws, path falls back to the image name queried above; a
                        // null MainModule leaves path null with no fallback.
                        path = Process.GetProcessById(ProcessId).MainModule?.FileName;
                    }
                    catch (Exception ex)
                    {
                        Log.Debug($"[{ProcessId}] Failed to query process path, window {Title} {{{Class}}}, processImageName: {processImageName}", ex);
                        path = processImageName;
                    }

                    string processName;
                    try
                    {
                        // Prefers the file name of the full image path, so dir\app.exe gives
                        // app.exe; only when that is empty is the process opened again for its
                        // name.
                        if (!string.IsNullOrEmpty(processImageName))
                        {
                            processName = Path.GetFileName(processImageName);
                        }
                        else
                        {
                            processName = Process.GetProcessById(ProcessId).ProcessName;
                        }
                    }
                    catch (Exception ex)
                    {
                        Log.Debug($"[{ProcessId}] Failed to query process name, window {Title} {{{Class}}}", ex);
                        processName = null;
                    }

                    string commandLine;
                    try
                    {
                        commandLine = UnsafeNative.GetCommandLine(ProcessId);
                    }
                    catch (Exception ex)
                    {
                        Log.Debug($"[{ProcessId}] Failed to query process commandline, window {Title} {{{Class}}}", ex);
                        commandLine = null;
                    }

                    string args;
                    try
                    {
                        // The first parsed entry, the program itself, is dropped; for app.exe -x y
                        // the entries left are -x and y.
                        args = string.IsNullOrWhiteSpace(commandLine) ? null : UnsafeNative.CommandLineToArgvW(commandLine).Skip(1).JoinStrings(" ");
                    }
                    catch (Exception ex)
                    {
                        Log.Debug($"[{ProcessId}] Failed to query process args from commandline, window {Title} {{{Class}}}, commandline: {commandLine}", ex);
                        args = null;
                    }

                    // Start time is tried through Process.StartTime, then through GetProcessTimes
                    // if still unset. Only Win32Exception is caught at each attempt, so any other
                    // exception reaches the outer handler and the whole tuple becomes default.
                    var createdAt = default(DateTime);
                    if (createdAt == default)
                    {
                        try
                        {
                            createdAt = Process.GetProcessById(ProcessId).StartTime;
                        }
                        catch (Win32Exception ex)
                        {
                            Log.Debug($"[{ProcessId}] Failed to query process start time from Process class, window {Title} {{{Class}}}", ex);
                        }
                    }
                    
                    if (createdAt == default)
                    {
                        try
                        {
                            UnsafeNative.GetProcessTimes(ProcessId, out createdAt, out _, out _, out _);
                        }
                        catch (Win32Exception ex)
                        {
                            Log.Debug($"[{ProcessId}] Failed to query process start time, window {Title} {{{Class}}}", ex);
                        }
                    }

                    return (name: processName, path: path, commandLine, args, createdAt: createdAt);
                }
                catch (Exception ex)
                {
                    Log.Debug($"[{ProcessId}] Failed to query process info, window {Title} {{{Class}}}, err: {ex.Message} ({ex.GetType().Name})");
                }

                // Reached only after the outer catch: every string is null and createdAt is
                // DateTime.MinValue.
                return default;
            });
        }

        public IntPtr Handle => handle;

        public string Title => title;

        public int ProcessId => processId;

        public DateTime CreatedAt => processInfo.Value.createdAt;

        /// <summary>
        /// Bounds are not cached; each read makes a fresh system call, so the values follow window
        /// moves and resizes.
        /// </summary>
        public Rectangle WindowBounds => GetWindowRect(Handle);

        public Rectangle ClientBounds => GetClientRect(Handle);

        public Rectangle DwmWindowBounds => DwmGetWindowFrameBounds(Handle);

        /// <summary>
        /// Icon and IconBitmap are left out of Json.NET serialization. The other public properties
        /// are still serialized, which runs their lazy and live queries.
        /// </summary>
        [JsonIgnore]
        public Icon Icon => icon.Value;

        [JsonIgnore]
        public BitmapSource IconBitmap => iconBitmap.Value;

        public string Class => className.Value;

        public string ProcessPath => processInfo.Value.path;

        public string ProcessName => processInfo.Value.name;

        public string ProcessArgs => processInfo.Value.args;

        public string CommandLine => processInfo.Value.commandLine;

        public int ZOrder
        {
            get => zOrder;
            set => zOrder = value;
        }

        public User32.WindowStyles WindowStyle => windowStyle.Value;

        public User32.WindowStylesEx WindowStylesEx => windowStylesEx.Value;

        public bool IsVisible => User32.IsWindowVisible(Handle);

        public bool IsIconic => User32.IsIconic(Handle);

        /// <summary>
        /// Gives the hex handle, then the title in single quotes and the class in braces, each only
        /// when not blank; a window titled Notepad of class Edit gives the hex followed by
        /// 'Notepad' {Edit}.
        /// </summary>
        public override string ToString()
        {
            var sb = new StringBuilder();
            sb.Append(Handle.ToHexadecimal());
            if (!string.IsNullOrWhiteSpace(Title))
            {
                sb.Append($" '{Title}'");
            }

            if (!string.IsNullOrWhiteSpace(Class))
            {
                sb.Append($" {{{Class}}}");
            }

            return sb.ToString();
        }

        /// <summary>
        /// Two wrappers for the same handle are equal even if they were built at different times
        /// with different titles. This matches GetHashCode, so instances can serve as dictionary or
        /// set keys.
        /// </summary>
        public bool Equals(IWindowHandle other)
        {
            if (other == null)
            {
                return false;
            }

            return Handle.Equals(other.Handle);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(obj, this))
            {
                return true;
            }

            return Equals(obj as IWindowHandle);
        }

        public override int GetHashCode()
        {
            return Handle.GetHashCode();
        }
    }
}
