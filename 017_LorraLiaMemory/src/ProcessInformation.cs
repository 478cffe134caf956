/*
 * Immutable pairing of a process name with its ID, compared by value on both fields.
 */
using System;
using LorraLia.Memory;
using TordaLor.Native;

namespace LorraLia.Memory;

/// <summary>
/// 进程信息结构体
/// </summary>
public readonly struct ProcessInformation : IEquatable<ProcessInformation>
{
    /// <summary>
    /// 进程名
    /// </summary>
    public string ProcessName { get; init; }
    /// <summary>
    /// 进程ID
    /// </summary>
    public int Id { get; init; }

    public override string ToString()
    {
        // A negative ID prints as "NotRunning"; for example, Id -1 with name "app" gives
        // "NotRunning, app".
        return $"{(Id >= 0 ? Id.ToString() : @"NotRunning")}, {ProcessName}";
    }

    public static bool operator !=(ProcessInformation left, ProcessInformation right) => !(left == right);

    public static bool operator ==(ProcessInformation left, ProcessInformation right) => left.ProcessName == right.ProcessName && left.Id == right.Id;

    /// <summary>
    /// Hashes the same two fields that == compares, keeping dictionary lookups consistent with
    /// equality.
    /// </summary>
    public override int GetHashCode() => HashCode.Combine(ProcessName, Id);

    public override bool Equals(object? obj) => obj is ProcessInformation information && Equals(information);

    public bool Equals(ProcessInformation other) => this == other;
}
