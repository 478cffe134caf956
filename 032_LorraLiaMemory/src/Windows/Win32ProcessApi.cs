using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;

namespace LorraLia.Memory.Windows;

/// <summary>
/// Lists processes and modules of this machine, and opens and closes process handles through Win32.
/// </summary>
public sealed class Win32ProcessApi
{
    private const uint ProcessQueryInformation = 0x0400;
    private const uint ProcessVmRead = 0x0010;

    public IReadOnlyList<ProcessInformation> GetProcesses(Func<Process, bool> filter)
    {
        return Process.GetProcesses()
            .Where(filter)
            .Select(x => new ProcessInformation { ProcessName = x.ProcessName, Id = x.Id })
            .ToArray();
    }

    public IReadOnlyList<ProcessModuleInformation> GetProcessModules(Process process)
    {
        return process.Modules
            .Cast<ProcessModule>()
            .Select(x => new ProcessModuleInformation { ModuleName = x.ModuleName, FilePath = x.FileName, BaseAddress = x.BaseAddress, Size = x.ModuleMemorySize })
            .ToArray();
    }

    /// <summary>
    /// A handle that can query the process and read its memory; throws when the process cannot be
    /// opened.
    /// </summary>
    public static IntPtr OpenProcess(int processId)
    {
        var handle = OpenProcess(ProcessQueryInformation | ProcessVmRead, false, processId);
        if (handle == IntPtr.Zero)
        {
            throw new InvalidOperationException($"Failed to open process {processId}, error {Marshal.GetLastWin32Error()}");
        }

        return handle;
    }

    public static void CloseHandle(IntPtr handle)
    {
        CloseHandleNative(handle);
    }

    [DllImport("kernel32.dll", SetLastError = true)]
    private static extern IntPtr OpenProcess(uint dwDesiredAccess, [MarshalAs(UnmanagedType.Bool)] bool bInheritHandle, int dwProcessId);

    [DllImport("kernel32.dll", EntryPoint = "CloseHandle", SetLastError = true)]
    [return: MarshalAs(UnmanagedType.Bool)]
    private static extern bool CloseHandleNative(IntPtr hObject);
}
