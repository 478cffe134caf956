/*
 * Holds one compiled assembly: its name, the type and method used to enter it, and the emitted
 * assembly and PDB bytes, with value equality over those five members.
 */
using System.Reflection;
using System.Runtime.Loader;
using LorraLia.Repl.Visitors;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace LorraLia.Repl.Internal;

internal readonly struct CompiledAssemblyData : IEquatable<CompiledAssemblyData>
{
    public required string AssemblyName { get; init; }
    public required string EntryPointTypeName { get; init; }
    public required string EntryPointMethodName { get; init; }
    public required byte[] AssemblyData { get; init; }
    public required byte[] PdbData { get; init; }

    public bool Equals(CompiledAssemblyData other)
    {
        // Byte arrays use array Equals, which compares references, so two instances holding copies
        // with equal contents are unequal. GetHashCode likewise hashes the array references, not
        // their contents.
        return AssemblyName == other.AssemblyName && EntryPointTypeName == other.EntryPointTypeName && EntryPointMethodName == other.EntryPointMethodName && AssemblyData.Equals(other.AssemblyData) && PdbData.Equals(other.PdbData);
    }

    public override bool Equals(object? obj)
    {
        return obj is CompiledAssemblyData other && Equals(other);
    }

    public override int GetHashCode()
    {
        return HashCode.Combine(AssemblyName, EntryPointTypeName, EntryPointMethodName, AssemblyData, PdbData);
    }
}
