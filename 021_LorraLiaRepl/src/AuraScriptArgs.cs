using System;
using Microsoft.CodeAnalysis;

namespace LorraLia.Repl;

public readonly record struct AuraScriptArgs
{
    /// <summary>
    /// Static, so it is shared by every instance, process-wide, and never part of record equality.
    /// </summary>
    private static bool _isCollectibleAssemblyLoadContext;

    public AuraScriptArgs()
    {
    }

    /// <summary>
    /// Arguments with nothing set: a workspace of its own, no host object, the default project name.
    /// </summary>
    public static AuraScriptArgs Empty { get; } = new();

    public ReactiveWorkspace Workspace { get; init; } = null!;
    public Type HostObjectType { get; init; } = null!;
    public string ProjectName { get; init; } = "";
    public Guid? ProjectId { get; init; }

    public static bool IsCollectibleAssemblyLoadContext
    {
        get => _isCollectibleAssemblyLoadContext;
        set => _isCollectibleAssemblyLoadContext = value;
    }
}
