/*
 * Names a NuGet package at a version, and ToString joins the two with a slash.
 */
using System.Diagnostics.CodeAnalysis;

namespace LorraLia.Repl;

public sealed record NugetPackageReference
{
    public required string Name { get; init; }
    public Version Version { get; init; }
    
    public override string ToString() => $"{Name}/{Version}";
}
