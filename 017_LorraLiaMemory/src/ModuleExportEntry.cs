/*
 * Immutable value describing one exported function of a module: its name, ordinal, RVA and
 * forwarder details, plus its positions in the export address table and the name pointer table.
 * Equality covers all eight properties.
 */
using System;
using LorraLia.Memory;

namespace LorraLia.Memory;

/// <summary>
/// 模块导出函数信息结构体
/// </summary>
public readonly struct ModuleExportEntry : IEquatable<ModuleExportEntry>
{
    /// <summary>
    /// 函数名称
    /// </summary>
    public string ExportName { get; init; }
    /// <summary>
    /// 函数名称(针对C++修饰过的名称)
    /// </summary>
    public string UnDecoratedExportName { get; init; }
    /// <summary>
    /// 函数序号
    /// </summary>
    public ushort Ordinal { get; init; }
    /// <summary>
    /// 函数RVA(函数地址减去模块基址)
    /// </summary>
    public uint RVA { get; init; }
    /// <summary>
    /// 是否转发函数
    /// </summary>
    public bool IsForwarder { get; init; }
    /// <summary>
    /// 转发函数
    /// </summary>
    public string ForwarderName { get; init; }

    /// <summary>
    /// 查询的DLL中的导出函数地址表中索引
    /// </summary>
    public int ExportAddressTableIndex { get; init; }
    /// <summary>
    /// 查询的DLL中的名称指针表索引
    /// </summary>
    public int NamePointerIndex { get; init; }

    /// <summary>
    /// Shows only the export name, so two entries with the same name print identically even when
    /// their ordinals or RVAs differ.
    /// </summary>
    public override string ToString()
    {
        return $"{ExportName}";
    }

    public static bool operator !=(ModuleExportEntry left, ModuleExportEntry right) => !(left == right);

    /// <summary>
    /// Also compares both table indices, so the same function recorded at different positions in
    /// the tables counts as a different entry.
    /// </summary>
    public static bool operator ==(ModuleExportEntry left, ModuleExportEntry right) => left.ExportName == right.ExportName && left.UnDecoratedExportName == right.UnDecoratedExportName && left.Ordinal == right.Ordinal && left.RVA == right.RVA && left.IsForwarder == right.IsForwarder && left.ForwarderName == right.ForwarderName && left.ExportAddressTableIndex == right.ExportAddressTableIndex && left.NamePointerIndex == right.NamePointerIndex;

    /// <summary>
    /// Hashes the same eight properties that == compares.
    /// </summary>
    public override int GetHashCode() => HashCode.Combine(ExportName, UnDecoratedExportName, Ordinal, RVA, IsForwarder, ForwarderName, ExportAddressTableIndex, NamePointerIndex);

    public override bool Equals(object? obj) => obj is ModuleExportEntry entry && Equals(entry);

    public bool Equals(ModuleExportEntry other) => this == other;
}
