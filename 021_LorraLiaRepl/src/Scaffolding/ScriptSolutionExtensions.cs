using Microsoft.CodeAnalysis;

namespace LorraLia.Repl.Scaffolding;

/// <summary>
/// Names of a script's two projects: the script (submission) project and its container, whose name starts with the
/// script's name. Assembly names carry the script prefix and a unique id, so two scripts never share an assembly name.
/// </summary>
public static class ScriptSolutionExtensions
{
    public static string GetContainerProjectName(string projectName) => $"{projectName}.Container";

    public static Solution WithScriptProjectName(this Solution solution, string projectName, ProjectId scriptProjectId, string uniqueAssemblyId)
    {
        return solution
            .WithProjectName(scriptProjectId, projectName)
            .WithProjectAssemblyName(scriptProjectId, $"{IAuraScript.AssemblyPrefix}{projectName}_{uniqueAssemblyId}");
    }

    public static Solution WithContainerProjectName(this Solution solution, string projectName, ProjectId containerProjectId, string uniqueAssemblyId)
    {
        var containerName = GetContainerProjectName(projectName);
        return solution
            .WithProjectName(containerProjectId, containerName)
            .WithProjectAssemblyName(containerProjectId, $"{IAuraScript.AssemblyPrefix}{containerName}_{uniqueAssemblyId}");
    }
}
