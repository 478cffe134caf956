using System;
using System.Runtime.InteropServices;

namespace LorraLia.Memory;

/// <summary>
/// Backend over the memory of this process through the Win32 ReadProcessMemory/WriteProcessMemory
/// calls, so unreadable memory gives false instead of an access violation. Addresses are relative to
/// BaseAddress, as the pattern scans (which read from 0) and module RVAs expect.
/// </summary>
internal sealed class WindowsProcessMemory : IMemoryBackend
{
    /// <summary>
    /// Pseudo handle of the current process, as GetCurrentProcess returns it.
    /// </summary>
    private static readonly nint CurrentProcess = -1;

    private readonly IMemoryContext context;

    public WindowsProcessMemory(nint baseAddress, int memorySize, IMemoryContext context)
    {
        BaseAddress = baseAddress;
        MemorySize = memorySize;
        this.context = context;
    }

    public bool IsValid => BaseAddress != 0;

    public long BaseAddress { get; }

    public int MemorySize { get; }

    public unsafe bool TryReadMemory(nint address, Span<byte> target)
    {
        fixed (byte* buffer = target)
        {
            if (ReadProcessMemory(CurrentProcess, (nint)BaseAddress + address, (nint)buffer, target.Length, out var bytesRead) && bytesRead == target.Length)
            {
                return true;
            }
        }

        context.Log.Debug($"Failed to read {target.Length} bytes at 0x{BaseAddress + address:X}, error {Marshal.GetLastWin32Error()}");
        return false;
    }

    public unsafe bool TryWriteMemory(nint address, ReadOnlySpan<byte> source)
    {
        fixed (byte* buffer = source)
        {
            if (WriteProcessMemory(CurrentProcess, (nint)BaseAddress + address, (nint)buffer, source.Length, out var bytesWritten) && bytesWritten == source.Length)
            {
                return true;
            }
        }

        context.Log.Debug($"Failed to write {source.Length} bytes at 0x{BaseAddress + address:X}, error {Marshal.GetLastWin32Error()}");
        return false;
    }

    public void Dispose()
    {
    }

    [DllImport("kernel32.dll", SetLastError = true)]
    [return: MarshalAs(UnmanagedType.Bool)]
    private static extern bool ReadProcessMemory(nint hProcess, nint lpBaseAddress, nint lpBuffer, nint nSize, out nint lpNumberOfBytesRead);

    [DllImport("kernel32.dll", SetLastError = true)]
    [return: MarshalAs(UnmanagedType.Bool)]
    private static extern bool WriteProcessMemory(nint hProcess, nint lpBaseAddress, nint lpBuffer, nint nSize, out nint lpNumberOfBytesWritten);
}
