/*
 * Immutable description of a module loaded in a process: its name, file path, base address and
 * size in memory, compared by value on all four fields.
 */
using System;
using LorraLia.Memory;
using TordaLor.Native;

namespace LorraLia.Memory;

/// <summary>
/// 模块信息结构体
/// </summary>
public readonly struct ProcessModuleInformation : IEquatable<ProcessModuleInformation>
{
    /// <summary>
    /// 模块名
    /// </summary>
    public string ModuleName { get; init; }
    /// <summary>
    /// 模块路径
    /// </summary>
    public string FilePath { get; init; }
    /// <summary>
    /// 模块基地址
    /// </summary>
    public IntPtr BaseAddress { get; init; }
    /// <summary>
    /// 模块在内存中占的大小
    /// </summary>
    public int Size { get; init; }

    public override string ToString()
    {
        // The end address is BaseAddress + Size, one past the last byte, and both addresses are
        // padded to 16 hex digits. For example, base 0x7FF600000000 and size 0x1000 print as
        // "0x00007FF600000000 - 0x00007FF600001000".
        return $@"{ModuleName} (0x{BaseAddress:X16} - 0x{(BaseAddress + Size):X16})";
    }

    public static bool operator !=(ProcessModuleInformation left, ProcessModuleInformation right) => !(left == right);

    /// <summary>
    /// Compares all four fields, so the same module name loaded at a different base address is a
    /// different value.
    /// </summary>
    public static bool operator ==(ProcessModuleInformation left, ProcessModuleInformation right) => left.ModuleName == right.ModuleName && left.FilePath == right.FilePath && left.BaseAddress == right.BaseAddress && left.Size == right.Size;

    public override int GetHashCode() => HashCode.Combine(ModuleName, FilePath, BaseAddress, Size);

    public override bool Equals(object? obj) => obj is ProcessModuleInformation information && Equals(information);

    public bool Equals(ProcessModuleInformation other) => this == other;
}
