/*
 * Holds a package id and its version string as an immutable value.
 */
using System;

namespace LorraLia.Repl;

public readonly record struct CsharpPackageReference
{
    /// <summary>
    /// With only an id given, Version is the empty string rather than null.
    /// </summary>
    public CsharpPackageReference(string id)
    {
        Id = id;
        Version = "";
    }
    
    public CsharpPackageReference(string id, string version)
    {
        Id = id;
        Version = version;
    }
    
    public string Id { get; init; } = null!;
    public string Version { get; init; } = null!;
}
