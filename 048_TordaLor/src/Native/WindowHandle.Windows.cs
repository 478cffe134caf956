/*
 * Wraps a native window handle and exposes its title, class, bounds, icon and owning-process
 * details. Title and process id are read once in the constructor. Every other value is computed on
 * first access through a Lazy and then kept, so later reads return that snapshot even if the
 * window moves or changes. All process details come from one lazy tuple, filled by a chain of
 * independent lookups with fallbacks. Equality and hashing go by the handle alone.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reactive.Disposables;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using log4net;
using Newtonsoft.Json;
using PInvoke;
using TordaLor.Scaffolding;

namespace TordaLor.Native 
{
    internal sealed partial class WindowHandle : IWindowHandle, IWin32Window, IDisposable, IEquatable<IWindowHandle>
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(WindowHandle));

        /// <summary>
        /// These Lazy fields run their native call once even when first read concurrently. If that
        /// call throws, Lazy caches the exception and every later read rethrows it.
        /// </summary>
        private readonly Lazy<string> classDef;
        private readonly Lazy<Rectangle> windowBounds;
        private readonly Lazy<Rectangle> dwmWindowBounds;
        private readonly Lazy<Rectangle> clientBounds;
        private readonly Lazy<Icon> icon;
        private readonly Lazy<BitmapSource> iconBitmap;
        private readonly Lazy<(string processName, string processPath, string commandLine, string args, DateTime createdDate)> processInfo;

        public WindowHandle(IntPtr hwnd)
        {
            Handle = hwnd;

            // Title and process id are read eagerly and never refreshed; the lazy factories below
            // reuse them in their log messages.
            Title = UnsafeNative.GetWindowTitle(Handle);
            ProcessId = UnsafeNative.GetProcessIdByWindowHandle(Handle);

            classDef = new Lazy<string>(() => UnsafeNative.GetWindowClass(hwnd), LazyThreadSafetyMode.ExecutionAndPublication);
            windowBounds = new Lazy<Rectangle>(() => UnsafeNative.GetWindowRect(hwnd), LazyThreadSafetyMode.ExecutionAndPublication);
            dwmWindowBounds = new Lazy<Rectangle>(() => UnsafeNative.DwmGetWindowFrameBounds(hwnd), LazyThreadSafetyMode.ExecutionAndPublication);
            clientBounds = new Lazy<Rectangle>(() => UnsafeNative.GetClientRect(hwnd), LazyThreadSafetyMode.ExecutionAndPublication);
            icon = new Lazy<Icon>(() => GetWindowIcon(hwnd), LazyThreadSafetyMode.ExecutionAndPublication);
            iconBitmap = new Lazy<BitmapSource>(() =>
            {
                try
                {
                    // A null Icon yields a null bitmap. Freezing makes the bitmap read-only, so it
                    // can be used from threads other than the one that created it.
                    var result = Icon != null ? Imaging.CreateBitmapSourceFromHIcon(Icon.Handle, System.Windows.Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions()) : null;
                    result?.Freeze();
                    return result;
                }
                catch (Exception ex)
                {
                    // Conversion failures are logged as warnings and become a null bitmap instead
                    // of an exception.
                    Log.Warn($"[{Title}] {Class}", ex);
                    return null;
                }
            }, LazyThreadSafetyMode.ExecutionAndPublication);
            // Each lookup below has its own try/catch, so one failing query leaves the others
            // intact; failures are logged at debug level and give null.
            processInfo = new Lazy<(string processName, string processPath, string commandLine, string args, DateTime createdDate)>(() =>
            {
                try
                {
                    string processPath;
                    try
                    {
                        processPath = UnsafeNative.QueryFullProcessImageName(ProcessId);
                    }
                    catch (Exception e)
                    {
                        Log.Debug($"Error querying full process status, process id: {ProcessId}, title: {Title}, class: {Class}", e);
                        processPath = null;
                    }

                    string processFileName;
                    try
                    {
                        // MainModule can be null, or throw for processes this one may not inspect.
                        // On any error the file name falls back to the image path found above,
                        // which may itself be null.
                        var process = Process.GetProcessById(ProcessId);
                        processFileName = process.MainModule?.FileName;
                    }
                    catch (Exception e)
                    {
                        Log.Debug($"Error querying process modules, process id: {ProcessId}, title: {Title}, class: {Class}, file name: {processPath}", e);
                        processFileName = processPath;
                    }

                    string processName;
                    try
                    {
                        // The name is the file part of the image path, e.g. C:\Tools\app.exe gives
                        // app.exe; the Process object is asked for its name only when no path was
                        // found.
                        if (!string.IsNullOrEmpty(processPath))
                        {
                            processName = Path.GetFileName(processPath);
                        }
                        else
                        {
                            var process = Process.GetProcessById(ProcessId);
                            processName = process.ProcessName;
                        }
                    }
                    catch (Exception e)
                    {
                        Log.Debug($"Error querying process OS buffer, process id: {ProcessId}, title: {Title}, class: {Class}", e);
                        processName = null;
                    }

                    string commandLine;
                    try
                    {
                        commandLine = UnsafeNative.GetCommandLine(ProcessId);
                    }
                    catch (Exception e)
                    {
                        Log.Debug($"Error querying process command line, process id: {ProcessId}, title: {Title}, class: {Class}", e);
                        commandLine = null;
                    }

                    string processArgs;
                    try
                    {
                        // CommandLineToArgvW splits by Windows quoting rules. Skip(1) drops the
                        // executable and the rest is rejoined with single spaces, so "\"C:\a
                        // b\x.exe\" -v file" gives "-v file" and quotes around arguments are not
                        // restored. A blank command line gives null without parsing.
                        processArgs = !string.IsNullOrWhiteSpace(commandLine)
                            ? UnsafeNative.CommandLineToArgvW(commandLine).Skip(1).JoinStrings(" ")
                            : null;
                    }
                    catch (Exception e)
                    {
                        Log.Debug($"Error parsing command line {commandLine}, process id: {ProcessId}, title: {Title}, class: {Class}", e);
                        processArgs = null;
                    }

                    var createdDate = default(DateTime);
                    if (createdDate == default(DateTime))
                    {
                        // Start time comes from the Process object first. Only Win32Exception is
                        // caught here, so any other exception reaches the outer catch, which drops
                        // every value gathered above.
                        try
                        {
                            createdDate = Process.GetProcessById(ProcessId).StartTime;
                        }
                        catch (Win32Exception e)
                        {
                            Log.Debug($"Error querying process details, process id: {ProcessId}, title: {Title}, class: {Class}", e);
                        }
                    }

                    // If the first attempt left the default value, GetProcessTimes is tried. If
                    // both fail, createdDate stays default(DateTime), and that is what CreatedAt
                    // returns.
                    if (createdDate == default(DateTime))
                    {
                        try
                        {
                            UnsafeNative.GetProcessTimes(ProcessId, out createdDate, out _, out _, out _);
                        }
                        catch (Win32Exception e)
                        {
                            Log.Debug($"Error querying process times, process id: {ProcessId}, title: {Title}, class: {Class}", e);
                        }
                    }

                    // The second slot is processFileName, so ProcessPath reports the main-module
                    // file name or its fallback, not necessarily the QueryFullProcessImageName
                    // result.
                    return (processName, processFileName, commandLine, processArgs, createdDate);
                }
                catch (Exception e)
                {
                    Log.Debug($"Error querying process details, process id: {ProcessId}, title: {Title}, class: {Class}, error: {e.Message} ({e.GetType().Name})");
                }

                // Reached only through the outer catch: every string is null and createdDate is
                // default.
                return default;
            });
        }

        public IntPtr Handle { get; }

        public string Title { get; }

        public int ProcessId { get; }

        public DateTime CreatedAt => processInfo.Value.createdDate;

        public Rectangle WindowBounds => windowBounds.Value;

        public Rectangle ClientBounds => clientBounds.Value;

        public Rectangle DwmWindowBounds => dwmWindowBounds.Value;

        /// <summary>
        /// Newtonsoft serializes the other public properties, which forces their lazy lookups; Icon
        /// and IconBitmap are skipped.
        /// </summary>
        [JsonIgnore]
        public Icon Icon => icon.Value;

        [JsonIgnore] 
        public BitmapSource IconBitmap => iconBitmap.Value;

        public string Class => classDef.Value;

        public string ProcessPath => processInfo.Value.processPath;

        public string ProcessName => processInfo.Value.processName;

        public string ProcessArgs => processInfo.Value.args;

        public string CommandLine => processInfo.Value.commandLine;

        public int ZOrder { get; set; }
        
        /// <summary>
        /// Output is the handle in hex, then the quoted title and class when they are non-blank,
        /// e.g. &lt;hex&gt; "My Window" "MyClass". Reading Class here triggers the class lookup.
        /// </summary>
        public override string ToString()
        {
            var sb = new StringBuilder();
            sb.Append(Handle.ToHexadecimal());

            if (!string.IsNullOrWhiteSpace(Title))
                sb.Append(" \"" + Title + "\"");
            if (!string.IsNullOrWhiteSpace(Class))
                sb.Append(" \"" + Class + "\"");
            return sb.ToString();
        }

        /// <summary>
        /// Only handles are compared, so two instances for the same hwnd are equal even if their
        /// captured titles differ; GetHashCode uses the same key.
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
            if (ReferenceEquals(this, obj)) return true;
            // The as-cast turns objects that are not IWindowHandle into null, which the typed
            // Equals reports as unequal.
            return Equals(obj as IWindowHandle);
        }

        public override int GetHashCode()
        {
            return Handle.GetHashCode();
        }
    }
}
