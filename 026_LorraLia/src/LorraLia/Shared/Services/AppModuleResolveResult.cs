/*
 * Carries what a resolver found for a module registration: whether the module is already loaded,
 * and optionally a file path or raw assembly bytes.
 */
using System.Diagnostics;

namespace LorraLia.Shared.Services;

[DebuggerDisplay("Registration: {Registration}, IsAlreadyLoaded: {IsAlreadyLoaded}, ModulePath: {ModulePath}, Bytes: {AssemblyBytes?.Length}")]
public readonly record struct AppModuleResolveResult
{
    public required IAppModuleRegistration Registration { get; init; }
    
    public bool IsAlreadyLoaded { get; init; }
    
    public string? ModulePath { get; init; }
    
    public byte[]? AssemblyBytes { get; init; }
}
