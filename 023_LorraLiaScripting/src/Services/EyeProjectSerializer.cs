using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading.Tasks;
using LorraLia.Repl;
using LorraLia.Scripting.Projects;
using Microsoft.CodeAnalysis.Text;

namespace LorraLia.Scripting.Services;

/// <summary>
/// Saves a script as project properties (its name, package references and the script file with its source) and
/// loads them back into a script; the full state (the project as saved to the file system, with what was compiled)
/// goes into a zip archive.
/// </summary>
public sealed class EyeProjectSerializer : IEyeProjectSerializer
{
    /// <summary>
    /// Name of the script's own file in the project, as the engine names its script document.
    /// </summary>
    public const string ScriptFileName = "Script.csx";

    public EyeProjectProperties SaveProperties(IAuraScript script)
    {
        return new EyeProjectProperties
        {
            ProjectName = script.Title,
            PackageReferences = script.PackageReferences.ToArray(),
            Files = new[]
            {
                new EyeProjectFile { Name = ScriptFileName, Path = ScriptFileName, Content = script.SourceCode?.ToString() }
            },
        };
    }

    /// <summary>
    /// Null properties (nothing saved yet) leave the script as it is; the script's source comes from the project's
    /// script file, else its first code file.
    /// </summary>
    public Task LoadProperties(IAuraScript script, EyeProjectProperties projectProperties)
    {
        if (projectProperties == null)
        {
            return Task.CompletedTask;
        }

        if (!string.IsNullOrEmpty(projectProperties.ProjectName))
        {
            script.SetProjectName(projectProperties.ProjectName);
        }

        if (projectProperties.PackageReferences is { Length: > 0 })
        {
            script.AddPackageReferences(projectProperties.PackageReferences);
        }

        var codeFile = EyeProjectProperties.DetectCodeFile(projectProperties, ScriptFileName);
        var file = codeFile == null
            ? null
            : projectProperties.Files.FirstOrDefault(x => string.Equals(x.Name ?? Path.GetFileName(x.Path), codeFile.FileName, StringComparison.OrdinalIgnoreCase));
        if (file != null)
        {
            script.SourceCode = SourceText.From(file.Content ?? string.Empty);
        }

        return Task.CompletedTask;
    }

    public async Task<byte[]> SaveStateToArray(IAuraScript script)
    {
        var directory = new DirectoryInfo(Path.Combine(Path.GetTempPath(), $"LorraLia-script-{Guid.NewGuid():N}"));
        try
        {
            await script.SaveToFileSystem(directory).ConfigureAwait(false);
            using var output = new MemoryStream();
            ZipFile.CreateFromDirectory(directory.FullName, output);
            return output.ToArray();
        }
        finally
        {
            if (directory.Exists)
            {
                directory.Delete(recursive: true);
            }
        }
    }
}
