using Microsoft.CodeAnalysis;

namespace LorraLia.Repl;

/// <summary>
/// File kind of a project file, taken from its extension, and the kind of Roslyn document it becomes.
/// </summary>
public static class CodeFileTypeExtensions
{
    /// <summary>
    /// Kind for an extension (".cs", "cs" or a path ending in one), case-insensitive; Unknown when not known.
    /// </summary>
    public static CodeFileType GetFileType(this string extension)
    {
        var ext = System.IO.Path.GetExtension(extension);
        if (string.IsNullOrEmpty(ext))
        {
            ext = extension ?? string.Empty;
        }

        return ext.TrimStart('.').ToLowerInvariant() switch
        {
            "razor" => CodeFileType.Razor,
            "cs" => CodeFileType.CSharp,
            "csx" => CodeFileType.CSharpScript,
            "csproj" => CodeFileType.CSharpProject,
            "vb" => CodeFileType.VisualBasic,
            "css" => CodeFileType.Css,
            "html" or "htm" => CodeFileType.Html,
            "js" => CodeFileType.JavaScript,
            "md" => CodeFileType.Markdown,
            "config" => CodeFileType.Config,
            "json" => CodeFileType.Json,
            "ini" => CodeFileType.Ini,
            "yml" or "yaml" => CodeFileType.Yaml,
            "txt" => CodeFileType.Text,
            _ => CodeFileType.Unknown
        };
    }

    public static CodeFileType GetFileType(this TextDocument document)
    {
        return document.GetFilePath().GetFileType();
    }

    /// <summary>
    /// Code files are compiled documents; every other file is an additional document.
    /// </summary>
    public static TextDocumentKind ToDocumentKind(this CodeFileType fileType)
    {
        return fileType is CodeFileType.CSharp or CodeFileType.CSharpScript or CodeFileType.VisualBasic
            ? TextDocumentKind.Document
            : TextDocumentKind.AdditionalDocument;
    }
}
