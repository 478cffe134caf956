using System;
using System.IO;
using System.Linq;
using System.Reflection;
using LorraLia.Repl;
using Microsoft.CodeAnalysis;

namespace LorraLia.Blazor.Shared.CodeEditor.Templates;

internal static class CodeEditorTemplateExtensions
{
    /// <summary>
    /// The base name itself when no document of the project has that name, otherwise the first free
    /// name with a number before the extension (component1.razor, component2.razor, ...).
    /// </summary>
    public static string GetCodeFileName(this Project project, string baseName)
    {
        var existing = project.Documents.Concat(project.AdditionalDocuments)
            .Select(x => x.Name)
            .ToHashSet(StringComparer.OrdinalIgnoreCase);
        if (!existing.Contains(baseName))
        {
            return baseName;
        }

        var stem = Path.GetFileNameWithoutExtension(baseName);
        var extension = Path.GetExtension(baseName);
        for (var idx = 1;; idx++)
        {
            var candidate = $"{stem}{idx}{extension}";
            if (!existing.Contains(candidate))
            {
                return candidate;
            }
        }
    }

    /// <summary>
    /// A new file of the project at the given path: its document id belongs to the project, its type follows
    /// the extension of the path.
    /// </summary>
    public static CodeFile CreateCodeFile(this Project project, string path, string content)
    {
        return new CodeFile
        {
            DocumentId = DocumentId.CreateNewId(project.Id, path),
            FullPath = path,
            Path = path,
            Name = Path.GetFileName(path),
            Content = content,
        };
    }

    /// <summary>
    /// Opens the embedded resource whose manifest name is the file name or ends with "." and the
    /// file name.
    /// </summary>
    public static bool TryFindEmbeddedResource(this Assembly assembly, string fileName, out Stream stream)
    {
        var resourceName = assembly.GetManifestResourceNames()
            .FirstOrDefault(x => string.Equals(x, fileName, StringComparison.OrdinalIgnoreCase) || x.EndsWith("." + fileName, StringComparison.OrdinalIgnoreCase));
        stream = resourceName == null ? null : assembly.GetManifestResourceStream(resourceName);
        return stream != null;
    }

    public static string ReadToEnd(this Stream stream)
    {
        using var reader = new StreamReader(stream, leaveOpen: true);
        return reader.ReadToEnd();
    }

    /// <summary>
    /// The file extension, without its dot, that a file of this type is saved with; null for Unknown.
    /// </summary>
    public static string GetExtension(this CodeFileType fileType)
    {
        return fileType switch
        {
            CodeFileType.Razor or CodeFileType.BlazorComponent => "razor",
            CodeFileType.CSharp => "cs",
            CodeFileType.CSharpScript => "csx",
            CodeFileType.CSharpProject => "csproj",
            CodeFileType.Css => "css",
            CodeFileType.Html => "html",
            CodeFileType.JavaScript => "js",
            CodeFileType.Markdown => "md",
            CodeFileType.Config => "config",
            CodeFileType.Text => "txt",
            CodeFileType.VisualBasic => "vb",
            CodeFileType.Json => "json",
            CodeFileType.Ini => "ini",
            CodeFileType.Yaml => "yml",
            _ => null
        };
    }
}
