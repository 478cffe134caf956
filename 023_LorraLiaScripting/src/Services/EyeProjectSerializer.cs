using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading.Tasks;
using LorraLia.Repl;
using LorraLia.Scripting.Projects;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.Text;

namespace LorraLia.Scripting.Services;

/// <summary>
/// Saves a script as project properties (its name, package references, the script file with its source and the files
/// of its projects that the project editor shows) and loads them back into a script; the full state (the project as
/// saved to the file system, with what was compiled) goes into a zip archive.
/// </summary>
public sealed class EyeProjectSerializer : IEyeProjectSerializer
{
    /// <summary>
    /// Name of the script's own file in the project, as the engine names its script document.
    /// </summary>
    public const string ScriptFileName = "Script.csx";

    public EyeProjectProperties SaveProperties(IAuraScript script)
    {
        var solution = script.Workspace.CurrentSolution;
        return new EyeProjectProperties
        {
            ProjectName = script.Title,
            PackageReferences = script.PackageReferences.ToArray(),
            Files = new[] { new EyeProjectFile { Name = ScriptFileName, Path = ScriptFileName, Content = script.SourceCode?.ToString() } }
                .Concat(script.Projects.Select(solution.GetProject).Where(x => x != null)
                    .SelectMany(x => x.Documents.Concat<TextDocument>(x.AdditionalDocuments))
                    .Where(x => x.Id != script.ScriptDocumentId && !x.Name.Contains('_')) // the editor hides these: files the script generates
                    .Select(x => new EyeProjectFile { Name = x.Name, Path = x.Name, Content = x.GetTextAsync().GetAwaiter().GetResult().ToString() }))
                .ToArray(),
        };
    }

    /// <summary>
    /// Null properties (nothing saved yet) leave the script as it is; the script's source comes from the project's
    /// script file, else its first code file; the other files go to the script's container project as the project editor
    /// adds them (C# files as documents, the others as additional documents), or replace the text of its file of that name.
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

        var solution = script.Workspace.CurrentSolution;
        foreach (var other in (projectProperties.Files ?? Array.Empty<EyeProjectFile>()).Where(x => !ReferenceEquals(x, file)))
        {
            var name = other.Name ?? Path.GetFileName(other.Path);
            var text = SourceText.From(other.Content ?? string.Empty);
            var container = solution.GetProject(script.ContainerProjectId)!;
            var existing = container.Documents.Concat<TextDocument>(container.AdditionalDocuments).FirstOrDefault(x => x.Name == name);
            solution = existing is Document ? solution.WithDocumentText(existing.Id, text)
                : existing != null ? solution.WithAdditionalDocumentText(existing.Id, text)
                : name.GetFileType() == CodeFileType.CSharp ? solution.AddDocument(DocumentId.CreateNewId(container.Id, name), name, text, filePath: name)
                : solution.AddAdditionalDocument(DocumentId.CreateNewId(container.Id, name), name, text, filePath: name);
        }

        if (solution != script.Workspace.CurrentSolution)
        {
            script.Workspace.SetCurrentSolutionEx(solution);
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
