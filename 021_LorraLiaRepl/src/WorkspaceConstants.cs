using Microsoft.AspNetCore.Components;

namespace LorraLia.Repl;

/// <summary>
/// Names that code generated for a script's workspace refers to.
/// </summary>
public static class WorkspaceConstants
{
    /// <summary>
    /// Namespace of the components compiled from a script's razor files.
    /// </summary>
    public const string ReplComponentNamespace = IReplProject.DefaultRootNamespace;

    /// <summary>
    /// Base class of those components: the razor engine of the workspace sets no other than Blazor's own.
    /// </summary>
    public const string ReplComponentBaseClassName = nameof(ComponentBase);
}
