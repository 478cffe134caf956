/*
 * Applies an updated solution to a workspace and turns a false result from TryApplyChanges into an
 * InvalidOperationException.
 */
using Microsoft.CodeAnalysis;

namespace LorraLia.Web.Repl.Scaffolding;

public static class WorkspaceExtensions
{
    public static void ApplyChanges(this Workspace workspace, Solution updatedSolution)
    {
        if (!workspace.TryApplyChanges(updatedSolution))
        {
            throw new InvalidOperationException($"Failed to update solution {updatedSolution}");
        }
    }
}
