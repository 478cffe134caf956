using System.Collections.Immutable;
using System.IO;
using Microsoft.CodeAnalysis;

namespace LorraLia.Repl.MSBuild;

/// <summary>
/// A project of the workspace and the project file that was saved for it.
/// </summary>
internal sealed record CsharpProjectMapping
{
    public required FileInfo ProjectFile { get; init; }

    public required CSharpProjectFileInfo ProjectFileInfo { get; init; }

    public Project ResolvedProject { get; init; }
}

/// <summary>
/// Finds the saved project files of workspace projects through a saved solution file: by project id first, then by
/// name (a project loaded into a new workspace has a new id).
/// </summary>
internal static class CsharpProjectMapper
{
    public static IReadOnlyDictionary<ProjectId, CsharpProjectMapping> MapProjectsOrThrow(Solution solution, FileInfo solutionFile, ProjectId[] projectIds)
    {
        var solutionInfo = CSharpSolutionFileInfo.LoadFrom(solutionFile);
        var solutionDirectory = solutionFile.Directory ?? throw new ArgumentException($"Solution file {solutionFile} has no directory");
        var result = ImmutableDictionary.CreateBuilder<ProjectId, CsharpProjectMapping>();
        foreach (var projectId in projectIds)
        {
            var project = solution.GetProject(projectId) ?? throw new ArgumentException($"Project {projectId} is not in the solution");
            var savedProject = solutionInfo.CsharpProjects.FirstOrDefault(x => x.Id == projectId.Id)
                               ?? solutionInfo.CsharpProjects.FirstOrDefault(x => string.Equals(x.Name, project.Name, StringComparison.OrdinalIgnoreCase))
                               ?? throw new ArgumentException($"Project {project.Name} ({projectId.Id}) is not in solution {solutionFile.FullName}");
            var projectFile = new FileInfo(Path.Combine(solutionDirectory.FullName, savedProject.FilePath.Replace('\\', Path.DirectorySeparatorChar)));
            if (!projectFile.Exists)
            {
                throw new FileNotFoundException($"Project file of {project.Name} not found", projectFile.FullName);
            }

            result[projectId] = new CsharpProjectMapping
            {
                ProjectFile = projectFile,
                ProjectFileInfo = CSharpProjectFileInfo.LoadFromFile(projectFile),
                ResolvedProject = project,
            };
        }

        return result.ToImmutable();
    }
}
