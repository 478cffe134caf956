/*
 * Looks up a project by id and throws an ArgumentException naming both the id and the solution,
 * rather than returning null.
 */
using Microsoft.CodeAnalysis;

namespace LorraLia.Web.Repl.Scaffolding;

public static class SolutionExtensions
{
    public static Project GetProjectOrThrow(this Solution solution, ProjectId projectId)
    {
        return solution.GetProject(projectId) ?? throw new ArgumentException($"Failed to get project by Id {projectId}, solution: {solution}");
    }
}
